/*
 * Base wrapper that holds a document and an element id, resolves the element on demand and caches
 * only its category.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Entities
{
    public class ElementInfo<T> where T : Element
    {
        /// <summary>
        /// Stays INVALID until Init runs; Init reads the element's category id, so the element must
        /// exist and have a category by then.
        /// </summary>
        public BuiltInCategory Category { get; private set; } = BuiltInCategory.INVALID;
        
        protected ElementInfo(Document document, ElementId id)
        {
            this.Document = document;
            this.Id = id;
        }
        
        /// <summary>
        /// Looked up from Document on every access, so it reflects the current element and yields
        /// null if the id no longer resolves to a T.
        /// </summary>
        public T Element  => Document.GetElement(Id) as T;

        public ElementId Id { get; }
        
        protected Document Document { get; }

        public virtual void Init()
        {
            this.Category = (BuiltInCategory) Element.Category.Id.IntegerValue;
        }
    }
}
