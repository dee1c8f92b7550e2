/*
 * Selection filter that accepts every element and tests references, with their pick positions,
 * using the given predicate.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public class DelegateReferenceSelectionFilter : DelegateSelectionFilter
    {
        public DelegateReferenceSelectionFilter(Func<Reference, XYZ, bool> allowReference) : base(e => true, allowReference)
        {
        }
    }
}
