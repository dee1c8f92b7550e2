/*
 * Checks the line, plane, curve, point, number and enum extension helpers with small coordinates
 * whose expected answers can be worked by hand. Inputs come from the P helper, which defaults z to
 * 0, and from L, which builds a bound line between two points.
 */
using System;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Enums;
using Braletor.Galrovio.Revit.Extensions;
using Xunit;

namespace Braletor.Galrovio.Revit.UnitTests
{
    public class LineExtensionsTests
    {
        private static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        private static Line L(XYZ a, XYZ b) => Line.CreateBound(a, b);

        [Fact]
        public void ContainsPoint_TellsInsideEndsAndInfiniteLine()
        {
            var line = L(P(0, 0), P(10, 0));
            // With the first flag set, bounds count: an interior point passes, an end point also
            // needs the second flag, and a point past the end fails. The default call treats the
            // line as unbounded, so (12, 0) passes, while an off-line point and null do not.
            Assert.True(line.ContainsPoint(P(5, 0), true, false));
            Assert.False(line.ContainsPoint(P(0, 0), true, false));
            Assert.True(line.ContainsPoint(P(0, 0), true, true));
            Assert.False(line.ContainsPoint(P(12, 0), true, true));
            Assert.True(line.ContainsPoint(P(12, 0)));
            Assert.False(line.ContainsPoint(P(5, 1)));
            Assert.False(line.ContainsPoint(null));
        }

        [Fact]
        public void Extend_MovesTheChosenEnds()
        {
            var line = L(P(0, 0), P(10, 0));
            // Extend moves the chosen end outward; a negative distance on both ends shortens 0–10
            // to 1–9.
            Assert.True(line.Extend(LineExtendPosition.Start, 2).GetEndPoint(0).IsAlmostEqualTo(P(-2, 0)));
            Assert.True(line.Extend(LineExtendPosition.End, 2).GetEndPoint(1).IsAlmostEqualTo(P(12, 0)));
            var both = line.Extend(LineExtendPosition.Both, -1);
            Assert.True(both.GetEndPoint(0).IsAlmostEqualTo(P(1, 0)) && both.GetEndPoint(1).IsAlmostEqualTo(P(9, 0)));
        }

        [Fact]
        public void GetCommonPerpendicularLineWith_SkewLinesOnly()
        {
            // The X axis and a Y-direction line at x 5, z 3 are skew, so their shortest link runs
            // from (5, 0, 0) to (5, 0, 3). Parallel or crossing lines give null.
            var perpendicular = L(P(0, 0, 0), P(10, 0, 0)).GetCommonPerpendicularLineWith(L(P(5, -5, 3), P(5, 5, 3)));
            Assert.True(perpendicular.GetEndPoint(0).IsAlmostEqualTo(P(5, 0, 0)));
            Assert.True(perpendicular.GetEndPoint(1).IsAlmostEqualTo(P(5, 0, 3)));
            Assert.Null(L(P(0, 0), P(10, 0)).GetCommonPerpendicularLineWith(L(P(0, 1), P(10, 1))));
            Assert.Null(L(P(0, 0), P(10, 0)).GetCommonPerpendicularLineWith(L(P(5, -5), P(5, 5))));
        }

        [Fact]
        public void GetJointWith_FindsTheMeetingBeyondTheEndsAndKeepsTheBounds()
        {
            var line = L(P(0, 0), P(4, 0));
            var another = L(P(10, 2), P(10, 8));
            // The unbounded lines meet at (10, 0), outside both segments, so with true the call
            // gives null. Longer segments that cross pass, and both inputs stay bound afterwards.
            Assert.True(line.GetJointWith(another).IsAlmostEqualTo(P(10, 0)));
            Assert.Null(line.GetJointWith(another, true));
            Assert.True(L(P(0, 0), P(20, 0)).GetJointWith(L(P(10, -2), P(10, 8)), true).IsAlmostEqualTo(P(10, 0)));
            Assert.True(line.IsBound && line.GetEndPoint(1).IsAlmostEqualTo(P(4, 0)));
            Assert.True(another.IsBound && another.GetEndPoint(0).IsAlmostEqualTo(P(10, 2)));
        }

        [Fact]
        public void Relations_ColinearCoplanarJointParallel()
        {
            var line = L(P(0, 0), P(4, 0));
            Assert.True(line.IsColinearWith(L(P(6, 0), P(9, 0))));
            Assert.False(line.IsColinearWith(L(P(6, 1), P(9, 1))));
            Assert.True(line.IsCoplanarWith(L(P(6, 1), P(9, 5))));
            Assert.False(line.IsCoplanarWith(L(P(6, 1, 1), P(6, 5, 1))));
            Assert.True(line.IsJointWith(L(P(6, 1), P(9, 5))));
            Assert.False(line.IsJointWith(L(P(6, 1), P(9, 1))));
            // Opposite directions still count as parallel, and a joint needs coplanar lines that
            // are not parallel.
            Assert.True(line.IsParalleledWith(L(P(9, 1), P(6, 1))));
        }

        [Fact]
        public void Project_OntoTheLineItsBoundsOrAlongADirection()
        {
            var line = L(P(0, 0), P(4, 0));
            // With false the result may leave the bounds. Along (1, -1, 0) from (1, 3), the point
            // moves 3 right while dropping 3, landing at (4, 0). From (3, 3) it lands at (6, 0),
            // past the end, so null unless true is passed.
            Assert.True(line.Project(P(7, 3), false).IsAlmostEqualTo(P(7, 0)));
            Assert.True(line.Project(P(1, 3), P(1, -1, 0)).IsAlmostEqualTo(P(4, 0)));
            Assert.Null(line.Project(P(3, 3), P(1, -1, 0)));
            Assert.True(line.Project(P(3, 3), P(1, -1, 0), true).IsAlmostEqualTo(P(6, 0)));
        }

        [Fact]
        public void TemporaryUnbound_RestoresTheBoundsWhenTheActionThrows()
        {
            var line = L(P(0, 0), P(4, 0));
            Assert.Throws<InvalidOperationException>(() => line.TemporaryUnbound(l =>
            {
                Assert.False(l.IsBound);
                throw new InvalidOperationException();
            }));
            // The exception propagates, yet the line is bound again with its end at (4, 0).
            Assert.True(line.IsBound && line.GetEndPoint(1).IsAlmostEqualTo(P(4, 0)));
        }

        [Fact]
        public void EndPointNearestAndFarthest()
        {
            var line = L(P(0, 0), P(4, 0));
            // From (3, 1), the end (4, 0) is √2 away and (0, 0) is √10 away.
            Assert.True(line.GetEndPointNearestToPoint(P(3, 1)).IsAlmostEqualTo(P(4, 0)));
            Assert.True(line.GetEndPointFarthestToPoint(P(3, 1)).IsAlmostEqualTo(P(0, 0)));
            Assert.Null(line.GetEndPointFarthestToPoint(null));
        }
    }

    public class PlaneAndCurveExtensionsTests
    {
        private static XYZ P(double x, double y, double z = 0) => new XYZ(x, y, z);

        [Fact]
        public void Plane_CreateIntersectAndProject()
        {
            var plane = P(0, 0, 2).Create(XYZ.BasisZ);
            Assert.True(plane.Normal.IsAlmostEqualTo(XYZ.BasisZ) && plane.Origin.IsAlmostEqualTo(P(0, 0, 2)));
            Assert.True(PlaneExtensions.Create(P(0, 0), P(1, 0), P(0, 1)).Normal.IsAlmostEqualTo(XYZ.BasisZ));
            // The line reaches z 2 at t = −0.75 of its direction (2, 0, 4), so x = 1 − 1.5 = −0.5,
            // beyond the segment. A horizontal line at z 5 gives null.
            Assert.True(plane.Intersect(Line.CreateBound(P(1, 1, 5), P(3, 1, 9))).IsAlmostEqualTo(P(-0.5, 1, 2)));
            Assert.True(plane.Intersect(Line.CreateBound(P(1, 1, 5), P(1, 1, 9))).IsAlmostEqualTo(P(1, 1, 2)));
            Assert.Null(plane.Intersect(Line.CreateBound(P(1, 1, 5), P(3, 1, 5))));
            Assert.True(plane.Project(P(3, 4, 7)).IsAlmostEqualTo(P(3, 4, 2)));
            // Along (1, 0, −1) the point drops 2 and shifts 2 in x. A vertical line projects to
            // one point, so the line result is null.
            Assert.True(plane.Project(P(0, 0, 4), P(1, 0, -1)).IsAlmostEqualTo(P(2, 0, 2)));
            Assert.True(plane.Project(P(1, 1, 2), P(1, 0, -1)).IsAlmostEqualTo(P(1, 1, 2)));
            var projected = plane.Project(Line.CreateBound(P(0, 0, 5), P(3, 0, 9)));
            Assert.True(projected.GetEndPoint(1).IsAlmostEqualTo(P(3, 0, 2)));
            Assert.Null(plane.Project(Line.CreateBound(P(1, 1, 5), P(1, 1, 9))));
        }

        [Fact]
        public void Curve_MidPointAndFlattening()
        {
            Assert.True(Line.CreateBound(P(0, 0, 1), P(4, 2, 3)).GetMidPoint().IsAlmostEqualTo(P(2, 1, 2)));
            var arc = Arc.Create(P(0, 0, 5), 2, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
            // The midpoint of the half circle, at angle π/2, is (0, 2, 5).
            Assert.True(arc.GetMidPoint().IsAlmostEqualTo(P(0, 2, 5)));
            Assert.True(Line.CreateBound(P(0, 0, 1), P(4, 2, 3)).JustToZ0<Line>().GetEndPoint(1).IsAlmostEqualTo(P(4, 2, 0)));
            Assert.True(arc.JustToZ0<Arc>().Center.IsAlmostEqualTo(P(0, 0, 0)));
            // Flattening a vertical line collapses it to a point, so the result is null.
            Assert.Null(Line.CreateBound(P(1, 1, 0), P(1, 1, 5)).JustToZ0<Line>());
        }

        [Fact]
        public void XYZ_FarthestNearestParallelPerpendicularFlatAndSlope()
        {
            Assert.True(P(0, 0).Farthest(P(1, 0), P(5, 0), P(2, 0)).IsAlmostEqualTo(P(5, 0)));
            Assert.True(P(0, 0).Nearest(P(3, 0), P(1, 0), P(2, 0)).IsAlmostEqualTo(P(1, 0)));
            Assert.True(P(1, 2, 3).IsParalleledWith(P(-2, -4, -6)));
            Assert.False(P(1, 2, 3).IsParalleledWith(P(1, 2, 4)));
            Assert.True(P(1, 1).IsPerpendicularWith(P(-1, 1, 5)));
            Assert.True(P(1, 2, 3).JustToZ0().IsAlmostEqualTo(P(1, 2, 0)));
            // Rise 1 over a horizontal run of √(3² + 4²) = 5 gives 0.2.
            Assert.Equal(0.2, P(0, 0, 0).SlopeTo(P(3, 4, 1)), 9);
        }

        [Fact]
        public void Double_UnitsAnglesAndRounding()
        {
            Assert.Equal(1, 304.8.MillimeterToInternal(), 9);
            Assert.Equal(304.8, 1.0.InternalToMillimeter(), 9);
            Assert.Equal(1, (304.8 * 304.8).SquareMillimeterToInternal(), 9);
            Assert.Equal(1, (304.8 * 304.8 * 304.8).CubeMillimeterToInternal(), 9);
            Assert.Equal(Math.PI, 180.0.DegToRad(), 9);
            Assert.Equal(90, (Math.PI / 2).RadToDeg(), 9);
            // CutTail(5) takes 11 down to the multiple 10, while CutTail(0) leaves it at 11. 1e-7
            // lies within tolerance of zero, so its sign is 0.
            Assert.Equal(10, 11.0.CutTail(5));
            Assert.Equal(11, 11.0.CutTail(0));
            Assert.Equal(-1, (-3.0).GetSymbol());
            Assert.Equal(0, 1e-7.GetSymbol());
            Assert.True(1.0.IsEqualTo(1 + 1e-7));
            Assert.Equal(2.35, 2.3456.Round(2));
        }

        [Fact]
        public void SelectionMode_AsString()
        {
            Assert.Equal("点选", SelectionMode.Single.AsString());
            Assert.Equal("框选", SelectionMode.Multiple.AsString());
            // An undefined value throws rather than mapping to a label.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((SelectionMode)7).AsString());
        }
    }
}
