/*
 * Accepts elements whose category id equals the given built-in category; elements without a
 * category compare false and are rejected.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public class ElementCategorySelectionFilter : DelegateElementSelectionFilter
    {
        public ElementCategorySelectionFilter(BuiltInCategory category) : base(
            e => e?.Category?.Id.IntegerValue == (int)category)
        {
        }
    }
}
