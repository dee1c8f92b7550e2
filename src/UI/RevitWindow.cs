using System;
using System.Diagnostics;

namespace Braletor.Galrovio.Revit.UI
{
    /// <summary>
    /// The host's main window.
    /// </summary>
    public class RevitWindow
    {
        public IntPtr WindowHandle => Process.GetCurrentProcess().MainWindowHandle;
    }
}
