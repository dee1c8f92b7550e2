/*
 * Exception handler attribute that shows its configured translation to the user instead of the raw
 * exception text. It prefers the dialog of the IViewService registered in SimpleContainer and
 * falls back to a Revit TaskDialog when none is registered.
 */
using System;
using Autodesk.Revit.UI;
using Braletor.Galrovio.Core.Interfaces;
using Braletor.Galrovio.Tools.Basic;
using Braletor.Galrovio.Tools.Exceptions;
using Braletor.Galrovio.Tools.IoC;

namespace Braletor.Galrovio.Revit.Exceptions
{
    public class TaskDialogTranslationExceptionHandlerAttribute : TranslationExceptionHandlerAttribute
    {
        public TaskDialogTranslationExceptionHandlerAttribute(Type exceptionType, string message, string translation) 
            : base(exceptionType, message, translation)
        {
        }
        
        public override bool Handle(Exception exception)
        {
            // Resolved on each call, so the dialog style follows whatever IViewService the
            // container holds at that moment.
            var viewService = SimpleContainer.Container.GetService<IViewService>();
            if (viewService != null)
            {
                // Titled 提示 (notice), with only a close button, and owned by the window handle
                // taken from UI.RevitWindow.
                viewService.ShowMessageDialog(new MessageDialogData("提示", Translation, new UI.RevitWindow().WindowHandle)
                {
                    ShowCancelButton = false,
                    ConfirmButtonText = "关闭",
                });
            }
            else
            {
                TaskDialog.Show("提示", Translation);
            }
            
            // Returns true on both branches; the exception argument itself is never inspected.
            return true;
        }
    }
}
