/*
 * Gives the screen rectangle of the active view's window as a WPF Thickness.
 */
using System.Linq;
using Autodesk.Revit.UI;
using Rectangle = Autodesk.Revit.DB.Rectangle;
using Thickness = System.Windows.Thickness;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class UIApplicationExtensions
    {
        public static Thickness DrawingAreaThickness(this UIApplication uiApp)
        {
            Rectangle extents = uiApp.DrawingAreaExtents;
            // Prefers the open UI view that shows the active graphical view, else the first open
            // view; if neither is valid, the application's DrawingAreaExtents are kept.
            var uiView = uiApp.ActiveUIDocument.GetOpenUIViews()
                .FirstOrDefault(u => u.ViewId == uiApp.ActiveUIDocument.ActiveGraphicalView.Id) ??
                         uiApp.ActiveUIDocument.GetOpenUIViews().FirstOrDefault();
            if (uiView != null && uiView.IsValidObject)
            {
                extents = uiView.GetWindowRectangle();
            }

            // Left, Top, Right and Bottom hold the rectangle's edge coordinates as given, not
            // margins measured from a container.
            return new Thickness(extents.Left, extents.Top, extents.Right, extents.Bottom);
        } 
    }
}
