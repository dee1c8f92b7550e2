/*
 * Adapts two delegates to Revit's ISelectionFilter: element checks go to the first delegate, and
 * reference checks with the pick position go to the second.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Braletor.Galrovio.Revit.SelectionFilters
{
    public class DelegateSelectionFilter : ISelectionFilter
    {
        /// <summary>
        /// Neither delegate is checked for null; a null one throws when Revit calls the matching
        /// method.
        /// </summary>
        public DelegateSelectionFilter(Func<Element, bool> allowElement, Func<Reference, XYZ, bool> allowReference)
        {
            AllowElementDelegate = allowElement;
            AllowReferenceDelegate = allowReference;
        }

        private Func<Element, bool> AllowElementDelegate { get; }

        private Func<Reference, XYZ, bool> AllowReferenceDelegate { get; }

        public bool AllowElement(Element elem) => AllowElementDelegate(elem);

        public bool AllowReference(Reference reference, XYZ position) => AllowReferenceDelegate(reference, position);
    }
}
