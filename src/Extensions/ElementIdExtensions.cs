/*
 * Resolves element ids to elements in a given document, either untyped or cast to a requested
 * element type.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class ElementIdExtensions
    {
        public static Element ToElement(this ElementId id, Document document)
        {
            return document.GetElement(id);
        }

        public static T ToElement<T>(this ElementId id, Document document) where T : Element
        {
            // Returns null both when the id resolves to nothing and when the element is not a T.
            return document.GetElement(id) as T;
        }
    }
}
