// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
// Element geometry here is the box of the element's bounding box.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewDetailLevel { Undefined, Fine }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Undefined;
        public View View { get; set; }
    }

    public class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }

        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;

        internal bool Intersects(Outline other) =>
            MinimumPoint.X <= other.MaximumPoint.X && other.MinimumPoint.X <= MaximumPoint.X &&
            MinimumPoint.Y <= other.MaximumPoint.Y && other.MinimumPoint.Y <= MaximumPoint.Y &&
            MinimumPoint.Z <= other.MaximumPoint.Z && other.MinimumPoint.Z <= MaximumPoint.Z;

        internal bool Contains(Outline other) =>
            MinimumPoint.X <= other.MinimumPoint.X && other.MaximumPoint.X <= MaximumPoint.X &&
            MinimumPoint.Y <= other.MinimumPoint.Y && other.MaximumPoint.Y <= MaximumPoint.Y &&
            MinimumPoint.Z <= other.MinimumPoint.Z && other.MaximumPoint.Z <= MaximumPoint.Z;
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> _objects;

        internal GeometryElement(params GeometryObject[] objects) => _objects = objects.ToList();

        public IEnumerator<GeometryObject> GetEnumerator() => _objects.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement _geometry;

        internal GeometryInstance(GeometryElement geometry) => _geometry = geometry;

        public GeometryElement GetInstanceGeometry() => _geometry;
    }

    public class Edge : GeometryObject
    {
        private readonly Curve _curve;

        internal Edge(Curve curve) => _curve = curve;

        public Curve AsCurve() => _curve.Copy();
    }

    public class EdgeArray : IEnumerable
    {
        internal readonly List<Edge> Items = new List<Edge>();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        internal readonly List<EdgeArray> Items = new List<EdgeArray>();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class FaceArray : IEnumerable
    {
        internal readonly List<Face> Items = new List<Face>();
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public abstract class Face : GeometryObject
    {
        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();

        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
    }

    /// <summary>A rectangle: a corner, its two sides and the outward normal.</summary>
    public class PlanarFace : Face
    {
        private readonly XYZ _side1;
        private readonly XYZ _side2;

        internal PlanarFace(XYZ origin, XYZ side1, XYZ side2)
        {
            Origin = origin;
            _side1 = side1;
            _side2 = side2;
            FaceNormal = side1.CrossProduct(side2).Normalize();
            var corners = new[] { origin, origin + side1, origin + side1 + side2, origin + side2 };
            var loop = new EdgeArray();
            for (var i = 0; i < 4; i++)
            {
                loop.Items.Add(new Edge(Line.CreateBound(corners[i], corners[(i + 1) % 4])));
            }

            EdgeLoops.Items.Add(loop);
        }

        public XYZ FaceNormal { get; }
        internal XYZ Origin { get; }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            // Only lines are tested here, and a line parallel to the face is reported as disjoint
            // even when it lies in the face's plane. Revit's Face.Intersect takes any curve and
            // reports such overlaps.
            if (!(curve is Line line) || Math.Abs(line.Direction.DotProduct(FaceNormal)) < XYZ.Tolerance)
            {
                return SetComparisonResult.Disjoint;
            }

            var t = (Origin - line.Origin).DotProduct(FaceNormal) / line.Direction.DotProduct(FaceNormal);
            var point = line.Origin + line.Direction * t;
            var local = point - Origin;
            var u = local.DotProduct(_side1) / _side1.DotProduct(_side1);
            var v = local.DotProduct(_side2) / _side2.DotProduct(_side2);
            var onLine = !line.IsBound || (t >= line.GetEndParameter(0) - XYZ.Tolerance && t <= line.GetEndParameter(1) + XYZ.Tolerance);
            if (!onLine || u < -XYZ.Tolerance || u > 1 + XYZ.Tolerance || v < -XYZ.Tolerance || v > 1 + XYZ.Tolerance)
            {
                return SetComparisonResult.Disjoint;
            }

            results = new IntersectionResultArray();
            results.Append(new IntersectionResult { XYZPoint = point });
            return SetComparisonResult.Overlap;
        }
    }

    /// <summary>A box: six planar faces whose normals point out.</summary>
    public class Solid : GeometryObject
    {
        internal Solid(XYZ min, XYZ max)
        {
            var dx = new XYZ(max.X - min.X, 0, 0);
            var dy = new XYZ(0, max.Y - min.Y, 0);
            var dz = new XYZ(0, 0, max.Z - min.Z);
            Faces.Items.Add(new PlanarFace(min, dy, dx));
            Faces.Items.Add(new PlanarFace(min + dz, dx, dy));
            Faces.Items.Add(new PlanarFace(min, dx, dz));
            Faces.Items.Add(new PlanarFace(min + dy, dz, dx));
            Faces.Items.Add(new PlanarFace(min, dz, dy));
            Faces.Items.Add(new PlanarFace(min + dx, dy, dz));
        }

        public FaceArray Faces { get; } = new FaceArray();
    }
}
