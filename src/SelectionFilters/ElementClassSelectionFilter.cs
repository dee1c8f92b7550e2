/*
 * Accepts only elements that are T or derive from it; every reference passes.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public class ElementClassSelectionFilter<T> : DelegateElementSelectionFilter where T : Element
    {
        public ElementClassSelectionFilter() : base(e => e is T)
        {
        }
    }
}
