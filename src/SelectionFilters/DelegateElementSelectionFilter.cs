/*
 * Selection filter that tests elements with the given predicate and accepts every reference and
 * pick position.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public class DelegateElementSelectionFilter : DelegateSelectionFilter
    {
        public DelegateElementSelectionFilter(Func<Element, bool> allowElement) : base(allowElement, (r, p) => true)
        {
        }
    }
}
