/*
 * Adds geometry helpers on Revit faces: one flattens all edge loops into a single edge sequence,
 * and one intersects a face with a curve to get the crossing points. Both return null, not an
 * empty sequence, on null input or when there is nothing to return, so callers must check for
 * null.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Extensions
{
    public static class FaceExtensions
    {
        public static IEnumerable<Edge> GetEdges(this Face face)
        {
            if (face is null)
            {
                return null;
            }

            var edgeLoops = face.EdgeLoops;
            if (edgeLoops is null)
            {
                return null;
            }

            return edgeLoops.OfType<EdgeArray>()
                .SelectMany(edgeArray => edgeArray.OfType<Edge>());
        }

        /// <summary>
        /// With unbound set, MakeUnbound alters the passed curve itself, so the caller's curve
        /// stays unbound afterwards. Only an Overlap result produces points; any other result gives
        /// null.
        /// </summary>
        public static IEnumerable<XYZ> GetJointsWith(this Face face, Curve curve, bool unbound = false)
        {
            if (face == null || curve == null)
            {
                return null;
            }

            if (unbound)
            {
                curve.MakeUnbound();
            }

            if (face.Intersect(curve, out var intersectionResultArray) ==
                SetComparisonResult.Overlap)
            {
                return intersectionResultArray.OfType<IntersectionResult>().Select(intersectionResult =>
                    intersectionResult.XYZPoint);
            }

            return null;
        }
    }
}
