using Braletor.Galrovio.Tools.Basic;

namespace Braletor.Galrovio.Core.Interfaces
{
    /// <summary>
    /// Shows dialogs; a caller of the library registers one in the container.
    /// </summary>
    public interface IViewService
    {
        bool ShowMessageDialog(MessageDialogData data);
    }
}
