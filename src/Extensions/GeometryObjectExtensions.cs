using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
#pragma warning disable CS1591
    /// <summary>
    /// Walks an element's geometry.
    /// </summary>
    public static class GeometryObjectExtensions
    {
        /// <summary>
        /// The T objects of the geometry, looking into its solids' faces and into instances'
        /// geometry.
        /// </summary>
        public static IEnumerable<T> Filter<T>(this GeometryElement geometryElement) where T : GeometryObject
        {
            return geometryElement.SelectMany(Filter<T>);
        }

        private static IEnumerable<T> Filter<T>(GeometryObject geometryObject) where T : GeometryObject
        {
            switch (geometryObject)
            {
                case T t:
                    return new[] { t };
                case Solid solid:
                    return solid.Faces.OfType<T>();
                case GeometryInstance instance:
                    return instance.GetInstanceGeometry().Filter<T>();
                default:
                    return Enumerable.Empty<T>();
            }
        }
    }
#pragma warning restore CS1591
}
