/*
 * Wraps Revit's interactive Selection. Single picks go through SelectElement, which calls
 * PickObject with a filter that defaults to allow-all. Repeated picks go through SelectElements,
 * which yields one id per pick until the user cancels. The typed helpers for pipes, ducts, cable
 * trays and connectable curves each supply a filter, and the remaining methods read or replace the
 * current selection by element id.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.SelectionFilters;
using DB = Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class SelectionExtensions
    {
        public static void ClearSelection(this Selection selection)
        {
            // Replacing the selection with an empty list clears it through SetSelectedElements.
            selection.SetSelectedElements(new DB.Element[]{});
        }
        
        public static IEnumerable<DB.Element> GetSelectedElements(this Selection selection, DB.Document document)
        {
            // Lazy: each element is looked up only when enumerated, in the document given, which
            // must own the selected ids.
            return selection.GetElementIds().Select(document.GetElement);
        }

        public static bool IsAnythingSelected(this Selection selection)
        {
            return selection.GetElementIds().Any();
        }

        /// <summary>
        /// The Select* wrappers differ only in the predefined filter they pass to SelectElement or
        /// SelectElements.
        /// </summary>
        public static DB.ElementId SelectCableTray(this Selection selection, string promptText)
        {
            return selection.SelectElement(PredefinedSelectionFilters.CableTraySelectionFilter, promptText);
        }

        public static IEnumerable<DB.ElementId> SelectCableTrays(this Selection selection, System.Func<int,string> textGenerator) 
        {
            return selection.SelectElements(PredefinedSelectionFilters.CableTraySelectionFilter, textGenerator);
        }

        public static T SelectConnectableMEPCurve<T>(this Selection selection, T curve, MEPCurveConnectOptions options = null, string promptText = null) where T : DB.MEPCurve
        {
            options = options ?? new MEPCurveConnectOptions();
            // The default prompt is 请选择一个 (please select one) followed by the curve's type name.
            promptText = promptText ?? "请选择一个" + curve.GetTypeName();
            var document = curve.Document;
            var id = selection.SelectElement(filter: new DelegateElementSelectionFilter(e =>
            {
                // Accepts only other elements whose runtime type is exactly that of curve, then
                // defers to CanConnect with the given options.
                if (e.Id != curve.Id && e is DB.MEPCurve mepCurve && mepCurve.GetType() == curve.GetType())
                {
                    return curve.CanConnect(mepCurve, options);
                }
                
                return false;
            }), promptText: promptText);
            // If the user cancels, PickObject throws OperationCanceledException, which is not
            // caught here and reaches the caller.
            return document.GetElement(id) as T;
        }

        public static DB.ElementId SelectDuct(this Selection selection, string promptText)
        {
            return selection.SelectElement(PredefinedSelectionFilters.DuctSelectionFilter, promptText);
        }

        public static IEnumerable<DB.ElementId> SelectDucts(this Selection selection, System.Func<int,string> textGenerator) 
        {
            return selection.SelectElements(PredefinedSelectionFilters.DuctSelectionFilter, textGenerator);
        }

        public static DB.ElementId SelectElement(this Selection selection, ISelectionFilter filter, string promptText)
        {
            // A null filter is replaced by the allow-all filter; cancelling the pick surfaces as
            // OperationCanceledException.
            return selection.PickObject(ObjectType.Element, filter ?? PredefinedSelectionFilters.AllowAllSelectionFilter, promptText).ElementId;
        }

        public static T SelectElement<T>(this Selection selection, DB.Document document, string promptText) where T : DB.Element
        {
            return document.GetElement(selection.SelectElement(filter: new ElementClassSelectionFilter<T>(), promptText: promptText)) as T;
        }

        /// <summary>
        /// Iterator: nothing is picked until the sequence is enumerated, and each MoveNext runs one
        /// pick. Enumerating twice starts a new picking session, and ToList or Count drives the
        /// whole session to its end.
        /// </summary>
        public static IEnumerable<DB.ElementId> SelectElements(this Selection selection,
            ISelectionFilter filter = null, System.Func<int, string> textGenerator = null)
        {
            // Starts at 1 and is passed to textGenerator before each pick, so prompts can number
            // the picks 1, 2, 3 and so on.
            int count = 1;
            while (count > 0)
            {
                DB.ElementId elementId;
                // The try block holds only the assignment because C# forbids yield return inside a
                // try block that has a catch clause.
                try
                {
                    elementId = selection.SelectElement(filter, textGenerator?.Invoke(count));
                }
                catch (OperationCanceledException)
                {
                    // Cancelling ends the sequence normally, and ids already yielded are kept; any
                    // other exception propagates to the caller.
                    yield break;
                }

                yield return elementId;
                count++;
            }
        }

        public static DB.ElementId SelectPipe(this Selection selection, string promptText)
        {
            return selection.SelectElement(PredefinedSelectionFilters.PipeSelectionFilter, promptText);
        }

        public static IEnumerable<DB.ElementId> SelectPipes(this Selection selection, System.Func<int,string> textGenerator) 
        {
            return selection.SelectElements(PredefinedSelectionFilters.PipeSelectionFilter, textGenerator);
        }
        
        public static void SetSelectedElements(this Selection selection, IEnumerable<DB.Element> elements)
        {
            // A null argument leaves the current selection unchanged; otherwise the element ids
            // replace the selection.
            if (elements != null)
            {
                selection.SetElementIds(elements.Select(element => element.Id).ToList());
            }
        }
    }
}
