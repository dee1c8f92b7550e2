/*
 * Two accessors for a planar face's normal; both return FaceNormal, so their results are
 * identical.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class PlanarFaceExtensions
    {
        public static XYZ GetFaceNormal(this PlanarFace planarFace)
        {
            return planarFace.FaceNormal;
        }

        public static XYZ GetSurfaceNormal(this PlanarFace planarFace)
        {
            return planarFace.FaceNormal;
        }
    }
}
