/*
 * Gives derived classes access to the running Revit application. The UIApplication is fetched once
 * from Container and cached, while the active UI document, its document and the application are
 * read anew on every access.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Tools.Logger;

namespace Braletor.Galrovio.Revit.Entities
{
    public abstract class RevitContextObject : LogObject
    {
        #region Fields

        private UIApplication _uiApp;

        #endregion

        #region Properties

        protected Document ActiveDocument => ActiveUIDocument.Document;

        protected UIDocument ActiveUIDocument => UIApp.ActiveUIDocument;

        protected Autodesk.Revit.ApplicationServices.Application App => UIApp.Application;

        protected UIApplication UIApp => _uiApp ?? (_uiApp = Container.GetService<UIApplication>());

        #endregion
    }
}
