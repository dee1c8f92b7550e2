// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.Revit.Exceptions;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;

namespace Autodesk.Revit.DB
{
    public enum SetComparisonResult { Disjoint, Overlap, Equal }

    public class IntersectionResult
    {
        public XYZ XYZPoint { get; internal set; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> _items = new List<IntersectionResult>();
        internal IntersectionResult get_Item(int index) => _items[index];
        internal void Append(IntersectionResult item) => _items.Add(item);
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public abstract class GeometryObject
    {
    }

    /// <summary>A curve over a raw parameter range; bound curves keep their two end parameters.</summary>
    public abstract class Curve : GeometryObject
    {
        /// <summary>Curves shorter than this are refused, like Revit's short curve tolerance.</summary>
        internal const double ShortCurveTolerance = 0.00256;

        protected double Start;
        protected double End;

        public bool IsBound { get; protected set; } = true;

        public double Length => IsBound ? Math.Abs(LengthBetween(Start, End)) : double.PositiveInfinity;

        protected abstract XYZ PointAt(double parameter);

        protected abstract double LengthBetween(double start, double end);

        internal abstract Curve Copy();

        public double GetEndParameter(int index) => index == 0 ? Start : End;

        public XYZ GetEndPoint(int index)
        {
            if (!IsBound)
            {
                throw new InvalidOperationException("The curve is unbound.");
            }

            return PointAt(index == 0 ? Start : End);
        }

        public XYZ Evaluate(double parameter, bool normalized) => PointAt(normalized ? Start + (End - Start) * parameter : parameter);

        public void MakeUnbound() => IsBound = false;

        public void MakeBound(double start, double end)
        {
            if (Math.Abs(LengthBetween(start, end)) < ShortCurveTolerance)
            {
                throw new InvalidOperationException("New parameterization made the curve length too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).  ");
            }

            Start = start;
            End = end;
            IsBound = true;
        }

        public abstract Curve CreateReversed();

        internal abstract Curve CreateTransformed(Transform transform);

        /// <summary>
        /// In this stub any curve that is not a line gives Disjoint; Revit also intersects arcs and
        /// other curves.
        /// </summary>
        public virtual SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            return SetComparisonResult.Disjoint;
        }

        public abstract IntersectionResult Project(XYZ point);
    }

    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction)
        {
            Origin = origin;
            Direction = direction.Normalize();
        }

        public XYZ Origin { get; }

        public XYZ Direction { get; }

        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var length = endpoint1.DistanceTo(endpoint2);
            if (length < ShortCurveTolerance)
            {
                throw new ArgumentsInconsistentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).\r\nParameter name: endpoints");
            }

            return new Line(endpoint1, endpoint2 - endpoint1) { Start = 0, End = length };
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction)
        {
            if (direction.IsZeroLength())
            {
                throw new ArgumentsInconsistentException("The direction is zero.");
            }

            return new Line(origin, direction) { IsBound = false };
        }

        protected override XYZ PointAt(double parameter) => Origin + Direction * parameter;

        protected override double LengthBetween(double start, double end) => end - start;

        internal override Curve Copy() => new Line(Origin, Direction) { Start = Start, End = End, IsBound = IsBound };

        public override Curve CreateReversed() => IsBound ? CreateBound(GetEndPoint(1), GetEndPoint(0)) : CreateUnbound(Origin, -Direction);

        internal override Curve CreateTransformed(Transform transform) => IsBound
            ? CreateBound(transform.OfPoint(GetEndPoint(0)), transform.OfPoint(GetEndPoint(1)))
            : CreateUnbound(transform.OfPoint(Origin), transform.OfVector(Direction));

        private bool Covers(double parameter) => !IsBound || (parameter >= Start - XYZ.Tolerance && parameter <= End + XYZ.Tolerance);

        private double ParameterOf(XYZ point) => (point - Origin).DotProduct(Direction);

        /// <summary>
        /// Overlap with the point where two lines meet within their bounds, Equal for the same
        /// line, Disjoint otherwise.
        /// </summary>
        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray resultArray)
        {
            resultArray = null;
            // A line against an arc gives Disjoint in this stub, while Revit finds the points
            // where they meet.
            if (!(curve is Line other))
            {
                return SetComparisonResult.Disjoint;
            }

            var normal = Direction.CrossProduct(other.Direction);
            var offset = other.Origin - Origin;
            if (normal.IsZeroLength())
            {
                var sameLine = offset.CrossProduct(Direction).IsZeroLength() && IsBound == other.IsBound &&
                               (!IsBound || (GetEndPoint(0).IsAlmostEqualTo(other.GetEndPoint(0)) && GetEndPoint(1).IsAlmostEqualTo(other.GetEndPoint(1))) ||
                                (GetEndPoint(0).IsAlmostEqualTo(other.GetEndPoint(1)) && GetEndPoint(1).IsAlmostEqualTo(other.GetEndPoint(0))));
                return sameLine ? SetComparisonResult.Equal : SetComparisonResult.Disjoint;
            }

            // The lines meet only when they lie in one plane.
            if (Math.Abs(offset.DotProduct(normal.Normalize())) > XYZ.Tolerance * Math.Max(1, offset.GetLength()))
            {
                return SetComparisonResult.Disjoint;
            }

            var t = offset.CrossProduct(other.Direction).DotProduct(normal) / normal.DotProduct(normal);
            var point = PointAt(t);
            if (!Covers(t) || !other.Covers(other.ParameterOf(point)))
            {
                return SetComparisonResult.Disjoint;
            }

            resultArray = new IntersectionResultArray();
            resultArray.Append(new IntersectionResult { XYZPoint = point });
            return SetComparisonResult.Overlap;
        }

        /// <summary>The nearest point of the line, clamped to its bounds.</summary>
        public override IntersectionResult Project(XYZ point)
        {
            var t = ParameterOf(point);
            if (IsBound)
            {
                t = Math.Max(Start, Math.Min(End, t));
            }

            return new IntersectionResult { XYZPoint = PointAt(t) };
        }
    }

    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
        }

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            if (radius * Math.Abs(endAngle - startAngle) < ShortCurveTolerance)
            {
                throw new ArgumentsInconsistentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            }

            return new Arc(center, radius, xAxis, yAxis) { Start = startAngle, End = endAngle };
        }

        protected override XYZ PointAt(double parameter) => Center + XDirection * (Radius * Math.Cos(parameter)) + YDirection * (Radius * Math.Sin(parameter));

        protected override double LengthBetween(double start, double end) => Radius * (end - start);

        internal override Curve Copy() => new Arc(Center, Radius, XDirection, YDirection) { Start = Start, End = End, IsBound = IsBound };

        public override Curve CreateReversed() => new Arc(Center, Radius, XDirection, -YDirection) { Start = -End, End = -Start };

        internal override Curve CreateTransformed(Transform transform) =>
            new Arc(transform.OfPoint(Center), Radius, transform.OfVector(XDirection), transform.OfVector(YDirection)) { Start = Start, End = End, IsBound = IsBound };

        public override IntersectionResult Project(XYZ point)
        {
            var local = point - Center;
            var t = Math.Atan2(local.DotProduct(YDirection), local.DotProduct(XDirection));
            while (t < Start) t += 2 * Math.PI;
            if (IsBound && t > End)
            {
                t = PointAt(Start).DistanceTo(point) <= PointAt(End).DistanceTo(point) ? Start : End;
            }

            return new IntersectionResult { XYZPoint = PointAt(t) };
        }
    }

    public class Plane : GeometryObject
    {
        private Plane(XYZ origin, XYZ normal, XYZ xVec)
        {
            Origin = origin;
            Normal = normal.Normalize();
            XVec = xVec.Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public XYZ Origin { get; }
        public XYZ Normal { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            var helper = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            return new Plane(origin, n, helper.CrossProduct(n));
        }

        public static Plane CreateByThreePoints(XYZ point1, XYZ point2, XYZ point3)
        {
            var normal = (point2 - point1).CrossProduct(point3 - point1);
            if (normal.IsZeroLength())
            {
                throw new ArgumentsInconsistentException("The points are colinear.");
            }

            return new Plane(point1, normal, point2 - point1);
        }
    }

    /// <summary>An affine transform: three basis vectors and an origin.</summary>
    public class Transform : IDisposable
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform(XYZ origin, XYZ x, XYZ y, XYZ z)
        {
            Origin = origin;
            BasisX = x;
            BasisY = y;
            BasisZ = z;
        }

        public static Transform Identity => new Transform(XYZ.Zero, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;

        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        public Transform Inverse
        {
            get
            {
                // The rows of the inverse matrix are the cross products of the columns over the
                // determinant.
                var det = BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
                var r0 = BasisY.CrossProduct(BasisZ) / det;
                var r1 = BasisZ.CrossProduct(BasisX) / det;
                var r2 = BasisX.CrossProduct(BasisY) / det;
                var x = new XYZ(r0.X, r1.X, r2.X);
                var y = new XYZ(r0.Y, r1.Y, r2.Y);
                var z = new XYZ(r0.Z, r1.Z, r2.Z);
                var inverse = new Transform(XYZ.Zero, x, y, z);
                inverse.Origin = -inverse.OfVector(Origin);
                return inverse;
            }
        }

        internal Transform Multiply(Transform right) => new Transform(OfPoint(right.Origin), OfVector(right.BasisX), OfVector(right.BasisY), OfVector(right.BasisZ));

        public static Transform CreateTranslation(XYZ vector) => new Transform(vector, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

        /// <summary>Turns counterclockwise about the axis, seen from its tip.</summary>
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ origin)
        {
            var k = axis.Normalize();
            XYZ Rotate(XYZ v) => v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            var rotation = new Transform(XYZ.Zero, Rotate(XYZ.BasisX), Rotate(XYZ.BasisY), Rotate(XYZ.BasisZ));
            rotation.Origin = origin - rotation.OfVector(origin);
            return rotation;
        }

        /// <summary>
        /// Does nothing in this stub; Revit's Dispose frees the native object behind the transform.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class ForgeTypeId
    {
        /// <summary>
        /// Revit's ForgeTypeId carries a string id; this stub's holds only the units per foot used
        /// by UnitUtils.
        /// </summary>
        internal ForgeTypeId(double unitsPerFoot) => UnitsPerInternal = unitsPerFoot;

        internal double UnitsPerInternal { get; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId(304.8);
        public static ForgeTypeId SquareMillimeters { get; } = new ForgeTypeId(304.8 * 304.8);
        public static ForgeTypeId CubicMillimeters { get; } = new ForgeTypeId(304.8 * 304.8 * 304.8);
    }

    /// <summary>Internal units are feet, square feet and cubic feet.</summary>
    public static class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value / unitTypeId.UnitsPerInternal;

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.UnitsPerInternal;
    }
}
