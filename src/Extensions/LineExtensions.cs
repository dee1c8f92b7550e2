/*
 * Extension methods on Revit Line answer geometric questions: whether a point lies on a line,
 * where two lines meet, how to project a point, how to lengthen a line, and how lines relate to
 * each other. Many methods take a flag that chooses between the bounded segment and the infinite
 * line. For the infinite case, TemporaryUnbound changes the caller's Line in place, runs a
 * callback, and then restores the original end parameters. The relation tests build on one
 * another, from IsJointWith down to ContainsPoint. The perpendicular and projection helpers end in
 * GetJointWith.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Enums;
using Braletor.Galrovio.Revit.Exceptions;
using System;
using System.Linq;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class LineExtensions
    {
        public static bool ContainsPoint(this Line line, XYZ point, bool geometrically = false, bool includeEndPoints = false)
        {
            if (point == null)
            {
                return false;
            }

            // The two vectors point the same way only when the point lies strictly between the
            // endpoints. On (0,0,0)-(10,0,0), point (4,0,0) gives (-4,0,0) and (-6,0,0), which
            // normalize alike. Point (12,0,0) gives (-12,0,0) and (2,0,0), which do not.
            XYZ startPointVector = (line.GetEndPoint(0) - point);
            XYZ endPointVector = (point - line.GetEndPoint(1));

            // Without geometrically, only the parallel test runs, so any point on the infinite
            // line counts. The zero-length checks let an endpoint match only when includeEndPoints
            // is set.
            return includeEndPoints
                ? (line.Direction.IsParalleledWith(startPointVector) && (!geometrically || endPointVector.Normalize().IsAlmostEqualTo(startPointVector.Normalize()) || startPointVector.IsZeroLength() || endPointVector.IsZeroLength()))
                : (line.Direction.IsParalleledWith(startPointVector) && (!geometrically || endPointVector.Normalize().IsAlmostEqualTo(startPointVector.Normalize())));
        }

        public static Line CreateReversed(this Line line)
        {
            // Instance methods take precedence over extension methods, so this calls the API's
            // Curve.CreateReversed and not itself. The as-cast yields null if the result is not a
            // Line.
            return line.CreateReversed() as Line;
        }

        public static Line Extend(this Line line, LineExtendPosition position, double length)
        {
            if (line.IsBound)
            {
                XYZ point0 = line.GetEndPoint(0);
                XYZ point1 = line.GetEndPoint(1);
                // Each chosen end moves outward along the line by length. For example,
                // (0,0,0)-(10,0,0) with Both and 2 becomes (-2,0,0)-(12,0,0). A negative length
                // pulls the end inward.
                XYZ startPointOffset = position == LineExtendPosition.Both
                    || position == LineExtendPosition.Start
                    ? ((point0 - point1).Normalize() * length) : XYZ.Zero;
                XYZ endPointOffset = position == LineExtendPosition.Both
                    || position == LineExtendPosition.End
                    ? ((point1 - point0).Normalize() * length) : XYZ.Zero;
                return Line.CreateBound(point0 + startPointOffset, point1 + endPointOffset);
            }

            return line;
        }

        public static Line GetCommonPerpendicularLineWith(this Line line, Line another, bool geometrically = false)
        {
            // A zero cross product means the directions are parallel, and no single common
            // perpendicular exists.
            XYZ normal = line.Direction.CrossProduct(another.Direction);
            if (normal.IsAlmostEqualTo(XYZ.Zero))
            {
                return null;
            }

            // The plane passes through line's start with a normal perpendicular to both
            // directions, so line lies in it.
            Plane plane = PlaneExtensions.Create(line.GetEndPoint(0), normal);

            XYZ point0 = another.GetEndPoint(0);
            XYZ point1 = another.GetEndPoint(1);

            XYZ translation = plane.Project(point0) - point0;
            // Zero translation means another already lies in the plane with line, so there is no
            // gap for a perpendicular to span.
            if (translation.IsAlmostEqualTo(XYZ.Zero))
            {
                return null;
            }

            Line translatedAnother = Line.CreateBound(point0 + translation, point1 + translation);

            // The copy of another, shifted into the plane, crosses line at the foot of the
            // perpendicular on line. Undoing the shift gives the matching point on the original
            // another.
            XYZ endPoint = line.GetJointWith(translatedAnother, geometrically);
            if (endPoint == null)
            {
                return null;
            }

            XYZ startPoint = endPoint - translation;
            // The result runs from the point on line to the point on another.
            return Line.CreateBound(endPoint, startPoint);
        }

        public static XYZ GetEndPointFarthestToPoint(this Line line, XYZ point)
        {
            if (point == null)
            {
                return null;
            }

            // The comparison is strict, so on a tie the start point is kept.
            return new XYZ[] { line.GetEndPoint(0), line.GetEndPoint(1) }.ToDictionary(end => end, end => end.DistanceTo(point))
                    .Aggregate((result, pair) => result.Value < pair.Value ? pair : result).Key;
        }

        public static XYZ GetEndPointNearestToPoint(this Line line, XYZ point)
        {
            // A tie keeps the start point, as in the farthest-point method.
            return new XYZ[] { line.GetEndPoint(0), line.GetEndPoint(1) }.ToDictionary(end => end, end => end.DistanceTo(point))
                    .Aggregate((result, pair) => result.Value > pair.Value ? pair : result).Key;
        }

        public static XYZ GetJointWith(this Line line, Line another, bool geometrically = false)
        {
            if (!geometrically)
            {
                // Both lines are unbound for the call, so the recursive geometric intersection
                // finds where the infinite lines meet.
                return line.TemporaryUnbound(unboundLine =>
                {
                    return another.TemporaryUnbound(unboundAnother => unboundLine.GetJointWith(unboundAnother, true));
                });
            }

            IntersectionResultArray intersectionResultArray;
            // Any result other than Overlap yields null.
            if (line.Intersect(another, out intersectionResultArray) != SetComparisonResult.Overlap)
            {
                return null;
            }

            IntersectionResult intersectionResult = intersectionResultArray.OfType<IntersectionResult>().FirstOrDefault();
            return intersectionResult != null
                ? intersectionResult.XYZPoint
                : null;
        }

        public static bool IsColinearWith(this Line line, Line another)
        {
            // Both endpoints of another must lie on the infinite extension of line.
            return line.ContainsPoint(another.GetEndPoint(0), false, false) && line.ContainsPoint(another.GetEndPoint(1), false, false);
        }

        public static bool IsCoplanarWith(this Line line, Line another)
        {
            const double fuzz = Constants.Tolerance;
            // This is a scalar triple product test. The lines are coplanar when line.Direction ×
            // (offset between points) is perpendicular to another.Direction, within
            // Constants.Tolerance. Parallel lines always pass.
            return line.IsColinearWith(another)
                || (line.Direction.CrossProduct(line.GetEndPoint(0) - another.GetEndPoint(0)).IsPerpendicularWith(another.Direction, fuzz))
                || (line.Direction.CrossProduct(line.GetEndPoint(0) - another.GetEndPoint(1)).IsPerpendicularWith(another.Direction, fuzz));
        }

        public static bool IsJointWith(this Line line, Line another)
        {
            // Non-parallel coplanar lines meet in exactly one point on their infinite extensions.
            return !line.IsParalleledWith(another) && line.IsCoplanarWith(another);
        }

        public static bool IsParalleledWith(this Line line, Line another)
        {
            return line.Direction.IsParalleledWith(another.Direction);
        }

        public static XYZ Project(this Line line, XYZ point, bool geometrically = false)
        {
            if (!geometrically)
            {
                return line.TemporaryUnbound(unboundLine => unboundLine.Project(point, true));
            }

            // On a bound line this gives the nearest point of the curve as it stands, not of its
            // extension.
            return line.Project(point).XYZPoint;
        }

        public static XYZ Project(this Line line, XYZ point, XYZ direction, bool unbound = false)
        {
            if (unbound)
            {
                // The inner call passes false, so it intersects the now-unbound line instead of
                // recursing again.
                return line.TemporaryUnbound(unboundLine => unboundLine.Project(point, direction, false));
            }

            // The point is projected along direction by intersecting line with an infinite line
            // through the point. A direction parallel to line gives null.
            Line unboundLine = Line.CreateUnbound(point, direction);
            return line.GetJointWith(unboundLine, true);
        }

        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.InvalidOperationException),
            ExceptionMessages.CurveLengthTooSmallForToleranceExceptionMessage2,
            ExceptionTranslations.CurveLengthTooSmallExceptionTranslation)]
        public static void TemporaryUnbound(this Line line, Action<Line> action)
        {
            try
            {
                double start = line.GetEndParameter(0);
                double end = line.GetEndParameter(1);
                // MakeUnbound changes the caller's Line object. Any other reference to it sees an
                // unbound line until the callback returns.
                line.MakeUnbound();
                try
                {
                    if (action != null)
                    {
                        action(line);
                    }
                }
                finally
                {
                    // Runs even if the callback throws, so the original bounds are always restored
                    // from the saved parameters.
                    line.MakeBound(start, end);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.InvalidOperationException),
            ExceptionMessages.CurveLengthTooSmallForToleranceExceptionMessage2,
            ExceptionTranslations.CurveLengthTooSmallExceptionTranslation)]
        public static T TemporaryUnbound<T>(this Line line, Func<Line, T> func)
        {
            try
            {
                double start = line.GetEndParameter(0);
                double end = line.GetEndParameter(1);
                line.MakeUnbound();
                try
                {
                    if (func != null)
                    {
                        return func(line);
                    }

                    // A null func still unbinds and rebinds the line, and returns default(T).
                    return default(T);
                }
                finally
                {
                    line.MakeBound(start, end);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
