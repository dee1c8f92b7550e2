/*
 * Casts a ray with a ReferenceIntersector and keeps the hit farthest from the ray's origin,
 * measured as straight distance from the origin to each reference's global point.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Extensions;
using System.Linq;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Extensions
{
    internal static class ReferenceIntersectorExtensions
    {
        public static ReferenceWithContext FindFarthest(this ReferenceIntersector referenceIntersector, XYZ origin,
            XYZ direction)
        {
            if (referenceIntersector == null)
            {
                return null;
            }

            var results = referenceIntersector.Find(origin, direction);
            if (results == null || results.Count == 0)
            {
                return null;
            }

            // Aggregate keeps the best hit so far and replaces it only on a strictly greater
            // distance, so on a tie the earlier result wins. A null intersector or no hits gives
            // null.
            return results.Aggregate((result, current) =>
                current.GetReference().GlobalPoint.DistanceTo(origin) >
                result.GetReference().GlobalPoint.DistanceTo(origin)
                    ? current
                    : result);
        }
    }
}
