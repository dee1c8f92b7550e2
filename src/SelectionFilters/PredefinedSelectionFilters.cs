/*
 * Shared, ready-made selection filters: one that accepts everything, and three that accept only
 * cable trays, ducts or pipes by class. Each property returns the same instance on every read,
 * created once with the class.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI.Selection;

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public static class PredefinedSelectionFilters
    {
        public static ISelectionFilter AllowAllSelectionFilter { get; }
            = new DelegateSelectionFilter(e => true, (r, p) => true);

        public static ISelectionFilter CableTraySelectionFilter { get; }
            = new ElementClassSelectionFilter<CableTray>();

        public static ISelectionFilter DuctSelectionFilter { get; }
            = new ElementClassSelectionFilter<Duct>();

        public static ISelectionFilter PipeSelectionFilter { get; }
            = new ElementClassSelectionFilter<Pipe>();
    }
}
