/*
 * Plane helpers on Revit's Plane: construction, orthogonal projection of points and lines, oblique
 * projection along a direction, and a line-plane intersection that is built on the orthogonal
 * projection.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class PlaneExtensions
    {
        /// <summary>
        /// Takes origin first and normal second, the reverse of the argument order of
        /// CreateByNormalAndOrigin.
        /// </summary>
        public static Plane Create(this XYZ origin, XYZ normal)
        {
            return Plane.CreateByNormalAndOrigin(normal, origin);
        }

        public static Plane Create(XYZ point1, XYZ point2, XYZ point3)
        {
            return Plane.CreateByThreePoints(point1, point2, point3);
        }

        public static XYZ Intersect(this Plane plane, Line line)
        {
            // A line parallel to the plane has no single intersection point, so null is returned.
            if (line.Direction.IsPerpendicularWith(plane.Normal))
            {
                return null;
            }

            var projectedPoint1 = plane.Project(line.GetEndPoint(0));
            var projectedPoint2 = plane.Project(line.GetEndPoint(1));
            // Both ends project to one point only when the line runs along the normal, and that
            // point is then the intersection.
            if (projectedPoint1.IsAlmostEqualTo(projectedPoint2))
            {
                return projectedPoint1;
            }

            var projectedLine = Line.CreateBound(projectedPoint1, projectedPoint2);
            // The intersection lies both on the line and in the plane, and hence on the projected
            // line, so it is found as the joint of the projected line with the original line.
            return projectedLine.GetJointWith(line, false);
        }

        public static XYZ Project(this Plane plane, XYZ point)
        {
            using (var transform = new Transform(Transform.Identity))
            {
                transform.BasisX = plane.XVec;
                transform.BasisY = plane.YVec;
                transform.BasisZ = plane.Normal;
                transform.Origin = plane.Origin;
                // Inverse maps the point into plane coordinates; zeroing Z drops the offset along
                // the normal before mapping back. For example, on the XY plane (1,2,5) becomes
                // (1,2,0).
                var point1 = transform.Inverse.OfPoint(point);
                return transform.OfPoint(new XYZ(point1.X, point1.Y, 0));
            }
        }

        public static XYZ Project(this Plane plane, XYZ point, XYZ direction)
        {
            var pointOnPlane = plane.Project(point);
            var projectionVector = pointOnPlane - point;
            var normalizedDirection = direction.Normalize();
            // Distance to the plane divided by the cosine between the normal offset and the
            // direction; a direction parallel to the plane divides by zero. A point already on the
            // plane is its own projection.
            return projectionVector.IsZeroLength() ? point : point + projectionVector.GetLength() / (projectionVector.Normalize().DotProduct(normalizedDirection)) * normalizedDirection;
        }

        public static Line Project(this Plane plane, Line line)
        {
            if (plane == null || line == null)
            {
                return null;
            }

            try
            {
                // CreateBound throws when the projected ends are too close together, as for a line
                // along the normal, and that case yields null.
                return Line.CreateBound(plane.Project(line.GetEndPoint(0)), plane.Project(line.GetEndPoint(1)));
            }
            catch (System.Exception)
            {
                return null;
            }
        }
    }
}
