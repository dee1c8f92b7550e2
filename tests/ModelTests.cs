/*
 * Checks the MEP curve extension methods against the test host's documents. Each class builds its
 * own document in a field initializer, so each test starts from an empty model. Pipes, ducts and
 * trays are created and joined in code, and then each test asserts a geometric or model result.
 * The tests cover splitting a pipe with a reserved gap, moving and resizing curves, reading sizes
 * and slopes, searching connected curves as a list or a graph, and running work through the
 * transaction helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Xunit;
using static Braletor.Galrovio.Revit.UnitTests.TestHost;

namespace Braletor.Galrovio.Revit.UnitTests
{
    /// <summary>
    /// Tests of BreakAt: the split point, the reserved gap, which side the original keeps, and how
    /// the far-end connection is carried over.
    /// </summary>
    public class BreakAtTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own fresh document.
        /// </summary>
        private readonly Document _document = NewDocument();

        /// <summary>
        /// Builds a 10-long pipe along X and a perpendicular neighbour that are directly connected
        /// at P(10, 0). The neighbour is passed out so tests can check which piece it stays joined
        /// to after a break.
        /// </summary>
        private Pipe Run(out Pipe neighbour)
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            neighbour = Pipe.Create(_document, P(10, 0), P(10, 8), 0.5);
            pipe.GetConnectorNearestToPoint(P(10, 0)).ConnectTo(neighbour.GetConnectorNearestToPoint(P(10, 0)));
            return pipe;
        }

        [Fact]
        public void BreakAt_SplitsLeavesTheGapAndReconnectsTheFarEndToTheCopy()
        {
            var pipe = Run(out var neighbour);
            // The break point P(4, 1) is off the line and projects to 4, and the reserved 2 is
            // centred there, so the gap runs from 3 to 5. DirectionPoint at the origin keeps the
            // start side on the original pipe.
            var broken = pipe.BreakAt(P(4, 1), new BreakMEPCurveOptions { SpaceReserved = 2, DirectionPoint = P(0, 0) });
            Assert.Same(pipe, broken.Original);
            Assert.True(pipe.GetEndPoint(0).IsAlmostEqualTo(P(0, 0)) && pipe.GetEndPoint(1).IsAlmostEqualTo(P(3, 0)));
            Assert.True(broken.Created.GetEndPoint(0).IsAlmostEqualTo(P(5, 0)) && broken.Created.GetEndPoint(1).IsAlmostEqualTo(P(10, 0)));
            // The neighbour's connection at P(10, 0) moves from the original to the new copy.
            Assert.Equal(broken.Created.Id, neighbour.GetConnectorNearestToPoint(P(10, 0)).GetConnectedCurve().Id);
            // Both ends facing the gap are left unconnected, so the original pipe ends up with no
            // coupled connector.
            Assert.All(pipe.GetConnectors(), c => Assert.Null(c.GetCoupledConnector()));
        }

        [Fact]
        public void BreakAt_KeepsTheSideNearTheDirectionPointInATransaction()
        {
            var pipe = Run(out var neighbour);
            // No SpaceReserved is set, and the pieces here meet at 4. DirectionPoint P(10, 0)
            // makes the original keep the far side from 4 to 10, leaving the copy 4 long from 0 to
            // 4.
            var broken = pipe.BreakAt(P(4, 0), new BreakMEPCurveOptions { DirectionPoint = P(10, 0) }, true);
            Assert.True(pipe.GetEndPoint(0).IsAlmostEqualTo(P(4, 0)) && pipe.GetEndPoint(1).IsAlmostEqualTo(P(10, 0)));
            Assert.Equal(4, broken.Created.GetLength(), 9);
            Assert.Equal(pipe.Id, neighbour.GetConnectorNearestToPoint(P(10, 0)).GetConnectedCurve().Id);
            // A further Transaction call succeeds, which shows that the break with the true flag
            // left no transaction open.
            Assert.True(_document.Transaction(() => true, new TransactionOptions("none left open")));
        }

        [Fact]
        public void BreakAt_RefusesWhatItCannotSplit()
        {
            var pipe = Run(out _);
            // The gap is centred on 9 with 4 reserved, so it spans 7 to 11 and passes the end at
            // 10. This gives a plain Exception with this message.
            Assert.Equal("The reserved space is out of the curve.", Assert.Throws<Exception>(() => pipe.BreakAt(P(9, 0), new BreakMEPCurveOptions { SpaceReserved = 4 })).Message);
            // The gap is centred on 5 with 10 reserved, so it spans 0 to 10 and reaches both end
            // points.
            Assert.Throws<BreakBetweenTwoEndPointsException>(() => pipe.BreakAt(P(5, 0), new BreakMEPCurveOptions { SpaceReserved = 10 }));
            // The gap is centred on 1 with 2 reserved, so it spans 0 to 2 and reaches only the
            // start point.
            Assert.Throws<BreakFromOneEndPointException>(() => pipe.BreakAt(P(1, 0), new BreakMEPCurveOptions { SpaceReserved = 2 }));
            ((LocationCurve)pipe.Location).Curve = Arc.Create(P(0, 0), 5, 0, 1, XYZ.BasisX, XYZ.BasisY);
            // Once the location curve is an arc, BreakAt refuses it, and IsLinear reports false
            // with a null line.
            Assert.Throws<NotSupportedException>(() => pipe.BreakAt(P(5, 0), new BreakMEPCurveOptions()));
            Assert.False(pipe.IsLinear(out var line));
            Assert.Null(line);
        }
    }

    /// <summary>
    /// Tests of copying, moving, resetting the base line, sizes, shapes, type names, slope,
    /// insulation and the info wrapper.
    /// </summary>
    public class CurveTests
    {
        private readonly Document _document = NewDocument();

        [Fact]
        public void CopyMoveAndSetTheBaseLine()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            var other = Pipe.Create(_document, P(10, 0), P(10, 5), 0.5);
            pipe.GetConnectorNearestToPoint(P(10, 0)).ConnectTo(other.GetConnectorNearestToPoint(P(10, 0)));

            // CopyTo takes the point as a translation: the end at P(10, 0) lands at P(10, 3, 1).
            Assert.True(pipe.CopyTo(P(0, 3, 1)).GetEndPoint(1).IsAlmostEqualTo(P(10, 3, 1)));

            // The new line is given from 8 to 2, yet end 0 reads P(2, 0) afterwards with the flag
            // true. The pipe keeps its left-to-right direction, and its connectors move to the new
            // ends.
            pipe.SetBaseLine(Line.CreateBound(P(8, 0), P(2, 0)), true);
            Assert.True(pipe.GetEndPoint(0).IsAlmostEqualTo(P(2, 0)));
            Assert.True(pipe.GetConnectorFarthestToPoint(P(0, 0)).Origin.IsAlmostEqualTo(P(8, 0)));
            // Offset translates by (0, 1, 2), so the far end goes from P(8, 0) to P(8, 1, 2). The
            // length stays 8 - 2 = 6.
            pipe.Offset(P(0, 1, 2));
            Assert.True(pipe.GetBaseCurve<Line>().GetEndPoint(1).IsAlmostEqualTo(P(8, 1, 2)));
            Assert.Equal(6, pipe.GetLength(), 9);
            Assert.True(pipe.IsLinear(out var line) && line.Direction.IsAlmostEqualTo(XYZ.BasisX));
            // The former neighbour runs at z = 0 while the moved pipe is at z = 2, so their lines
            // never meet and no joint is found.
            Assert.Null(pipe.GetJoint(other));
            // The new pipe spans y 5 to 9 at x = 5, z = 2, and does not reach y = 1. The joint is
            // still where the two lines' extensions cross, at (5, 1, 2).
            Assert.True(pipe.GetJoint(Pipe.Create(_document, P(5, 5, 2), P(5, 9, 2), 0.5)).IsAlmostEqualTo(P(5, 1, 2)));
            // The connectors travel with the Offset, so the one nearest the origin now sits at (2,
            // 1, 2).
            Assert.True(pipe.GetConnectorNearestToPoint(P(0, 0)).Origin.IsAlmostEqualTo(P(2, 1, 2)));
        }

        [Fact]
        public void SizesShapesAndNamesOfEachKind()
        {
            var round = Duct.Create(_document, P(0, 0), P(5, 0), ConnectorProfileType.Round, 1, 0);
            var rectangular = Duct.Create(_document, P(0, 0), P(5, 0), ConnectorProfileType.Rectangular, 2, 1);
            var oval = Duct.Create(_document, P(0, 0), P(5, 0), ConnectorProfileType.Oval, 2, 1);
            var tray = CableTray.Create(_document, P(0, 0), P(5, 0), 2, 0.5);
            var flexDuct = FlexDuct.Create(_document, P(0, 0), P(5, 0), ConnectorProfileType.Rectangular, 2, 1);
            var flexPipe = FlexPipe.Create(_document, P(0, 0), P(5, 0), 0.2);
            var conduit = Conduit.Create(_document, P(0, 0), P(5, 0), 0.1);
            // The outer diameter parameter of 0.12 overrides the conduit's 0.1 for width and
            // height, as the 0.12 entries in the next two assertions show.
            conduit.AddParameter(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM, StorageType.Double).Set(0.12);

            // Width takes the diameter or the larger section size: 1 for round, 2 for the 2 by 1
            // sections, 2 for the tray and 0.2 for the flex pipe.
            Assert.Equal(new[] { 1.0, 2, 2, 2, 2, 0.2, 0.12 }, new MEPCurve[] { round, rectangular, oval, tray, flexDuct, flexPipe, conduit }.Select(c => c.GetWidth()));
            Assert.Equal(new[] { 1.0, 1, 1, 0.5, 1, 0.2, 0.12 }, new MEPCurve[] { round, rectangular, oval, tray, flexDuct, flexPipe, conduit }.Select(c => c.GetHeight()));
            // Round area is π·0.5² = π/4, rectangular is 2·1 and the tray is 2·0.5. The oval is an
            // ellipse with half-axes 1 and 0.5, giving π/2.
            Assert.Equal(Math.PI / 4, round.GetCutArea(), 9);
            Assert.Equal(2, rectangular.GetCutArea(), 9);
            Assert.Equal(Math.PI / 2, oval.GetCutArea(), 9);
            Assert.Equal(1, tray.GetCutArea(), 9);
            // The conduit's area is π·0.05² from its 0.1 diameter, not from the 0.12 outer
            // diameter parameter.
            Assert.Equal(Math.PI * 0.0025, conduit.GetCutArea(), 9);
            Assert.Equal(Math.PI / 4, FlexDuct.Create(_document, P(0, 0), P(5, 0), ConnectorProfileType.Round, 1, 0).GetCutArea(), 9);
            // The cable tray reads as Rectangular and the conduit as Round.
            Assert.Equal("Round Rectangular Oval Rectangular Round", string.Join(" ", new MEPCurve[] { round, rectangular, oval, tray, conduit }.Select(c => c.GetShape())));
            Assert.Equal(new[] { "风管", "桥架", "线管", "软风管", "软水管" }, new MEPCurve[] { round, tray, conduit, flexDuct, flexPipe }.Select(c => c.GetTypeName()));
            // A null conduit yields 0, and without the outer diameter parameter the conduit falls
            // back to its 0.1 diameter.
            Assert.Equal(0, ((Conduit)null).GetOuterDiameter());
            Assert.Equal(0.1, Conduit.Create(_document, P(0, 0), P(5, 0), 0.1).GetOuterDiameter(), 9);
        }

        [Fact]
        public void PipeOuterDiameter_FromItsParameterItsSegmentOrItsDiameter()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(5, 0), 0.5);
            // With no segment or outer diameter parameter, the outer diameter is the pipe's own
            // 0.5.
            Assert.Equal(0.5, pipe.GetOuterDiameter());
            // These are Revit MEPSize entries of nominal, inner and outer diameter. Nominal 0.5
            // maps to outer 0.55.
            var segment = new Segment(_document, new[] { new MEPSize(0.25, 0.24, 0.3, true, true), new MEPSize(0.5, 0.48, 0.55, true, true) });
            pipe.AddParameter(BuiltInParameter.RBS_PIPE_SEGMENT_PARAM, StorageType.ElementId).Set(segment.Id);
            Assert.Equal(0.55, pipe.GetOuterDiameter());
            // The area still uses the 0.5 diameter, π·0.25² = π/16, not the segment's 0.55.
            Assert.Equal(Math.PI / 16, pipe.GetCutArea(), 9);
            // An explicit outer diameter parameter wins over the segment's 0.55, and the width
            // follows it to 0.6.
            pipe.AddParameter(BuiltInParameter.RBS_PIPE_OUTER_DIAMETER, StorageType.Double).Set(0.6);
            Assert.Equal(0.6, pipe.GetWidth());
            Assert.Equal("水管", pipe.GetTypeName());
            Assert.Equal(0, ((Pipe)null).GetOuterDiameter());
        }

        [Fact]
        public void SlopeAndInsulation()
        {
            var rising = Pipe.Create(_document, P(0, 0, 0), P(10, 0, 1), 0.5);
            var onward = Pipe.Create(_document, P(10, 0, 1), P(20, 0, 2), 0.5);
            var falling = Pipe.Create(_document, P(10, 0, 1), P(20, 0, 0), 0.5);
            // A rise of 1 over a run of 10 gives 0.1. The falling pipe drops 1 over 10, and with
            // the true flag its slope also reads 0.1.
            Assert.Equal(0.1, rising.GetSlope(), 9);
            Assert.Equal(0.1, falling.GetSlope(true), 9);
            Assert.True(rising.IsSameSlopeWith(onward));
            Assert.False(rising.IsSameSlopeWith(falling));
            // The falling pipe counts as the same slope only when the true flag is passed, and a
            // null curve never matches.
            Assert.True(rising.IsSameSlopeWith(falling, true));
            Assert.False(rising.IsSameSlopeWith(null));

            rising.AddParameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, StorageType.Double).Set(0.1);
            var tray = CableTray.Create(_document, P(0, 0), P(5, 0), 2, 0.5);
            tray.AddParameter(BuiltInParameter.RBS_REFERENCE_INSULATION_THICKNESS, StorageType.Double).Set(0.1);
            Assert.Equal(0.1, rising.GetInsulationThickness());
            Assert.Equal(0, onward.GetInsulationThickness());
            // The tray has the same insulation parameter set, yet it reads 0, as do a pipe without
            // the parameter and a null curve.
            Assert.Equal(0, tray.GetInsulationThickness());
            Assert.Equal(0, ((MEPCurve)null).GetInsulationThickness());
        }

        [Fact]
        public void InfoDeleteAndIds()
        {
            // The level sits at elevation 10, so the pipe from z 12 to 13.5 gives start and end
            // offsets of 2 and 3.5.
            var level = Level.Create(_document, 10);
            var pipe = Pipe.Create(_document, P(0, 0, 12), P(10, 0, 13.5), 0.5);
            pipe.LevelId = level.Id;
            var info = new MEPCurveInfo<Pipe>(_document, pipe.Id);
            // The properties asserted below are read only after Init has run.
            info.Init();
            Assert.Equal(BuiltInCategory.OST_PipeCurves, info.Category);
            Assert.Same(level, info.Level);
            Assert.Equal(2, info.StartOffset.Value, 9);
            Assert.Equal(3.5, info.EndOffset.Value, 9);
            Assert.True(info.EndPoint.IsAlmostEqualTo(P(10, 0, 13.5)));
            Assert.Same(pipe, pipe.Id.ToElement(_document));
            // ToElement<Duct> returns null when the id belongs to a pipe.
            Assert.Null(pipe.Id.ToElement<Duct>(_document));
            pipe.Delete();
            Assert.False(pipe.IsValidObject);
            // After the pipe is deleted, the info wrapper's Element resolves to null.
            Assert.Null(info.Element);
        }
    }

    /// <summary>
    /// Tests of connected-curve search through fittings and direct joins, of the traversal graph,
    /// and of rings.
    /// </summary>
    public class ConnectedCurvesTests
    {
        private readonly Document _document = NewDocument();

        /// <summary>
        /// Connects the two curves' connectors nearest the given point, with no fitting between
        /// them.
        /// </summary>
        private static void Join(MEPCurve a, MEPCurve b, XYZ at) => a.GetConnectorNearestToPoint(at).ConnectTo(b.GetConnectorNearestToPoint(at));

        /// <summary>A, elbow, B, C, D in a row.</summary>
        private List<Pipe> Chain()
        {
            // A runs along X and meets B at an elbow fitting. B, C and D are then joined directly,
            // end to end.
            var a = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            var b = Pipe.Create(_document, P(10, 0), P(10, 10), 0.5);
            var c = Pipe.Create(_document, P(10, 10), P(20, 10), 0.5);
            var d = Pipe.Create(_document, P(20, 10), P(30, 10), 0.5);
            _document.Create.NewElbowFitting(a.GetConnectorNearestToPoint(P(10, 0)), b.GetConnectorNearestToPoint(P(10, 0)));
            Join(b, c, P(10, 10));
            Join(c, d, P(20, 10));
            return new List<Pipe> { a, b, c, d };
        }

        [Fact]
        public void GetConnectedCurves_ThroughFittingsOneStepOrAllAndStoppedByTheEndCondition()
        {
            var pipes = Chain();
            // Without Recursive, only the first curve reached is returned. For A that is B, found
            // through the elbow.
            Assert.Equal(new[] { pipes[1].Id }, pipes[0].GetConnectedCurves().Select(p => p.Id));
            Assert.Equal(pipes.Skip(1).Select(p => p.Id), pipes[0].GetConnectedCurves(new SearchConnectedMEPCurveOptions<Pipe> { Recursive = true }).Select(p => p.Id));
            // The end condition matches C, so the walk stops there: C and everything past it are
            // left out.
            var stopped = pipes[0].GetConnectedCurves(new SearchConnectedMEPCurveOptions<Pipe> { Recursive = true, EndCondition = (p, route) => p.Id == pipes[2].Id });
            Assert.Equal(new[] { pipes[1].Id }, stopped.Select(p => p.Id));
            // Searching from C's end at P(20, 10) follows only that side, so B is never reached.
            Assert.Equal(new[] { pipes[3].Id }, pipes[2].GetConnectedCurves(P(20, 10), new SearchConnectedMEPCurveOptions<Pipe> { Recursive = true }).Select(p => p.Id));
            // D's end at P(30, 10) is free, and the search returns null rather than an empty list.
            Assert.Null(pipes[3].GetConnectedCurves(P(30, 10)));
        }

        [Fact]
        public void GetConnectedCurveGraph_ItsTraversalsAndARing()
        {
            var pipes = Chain();
            // The graph is built from B, which sits in the middle, so the walk branches both ways.
            var graph = pipes[1].GetConnectedCurveGraph(new SearchConnectedMEPCurveOptions<Pipe> { Recursive = true });
            Assert.True(pipes.All(graph.Contains));
            Assert.Empty(graph.Context.Rings);
            var breadth = new List<int>();
            // The breadth-first callback here never sees the root B: it visits A and C at depth
            // one, then D.
            graph.BreadthFirstIterate((node, route) => breadth.Add(node.Id));
            Assert.Equal(new[] { pipes[0], pipes[2], pipes[3] }.Select(p => p.Id.IntegerValue), breadth);
            var routes = new List<string>();
            pipes[0].GetConnectedCurveGraph(new SearchConnectedMEPCurveOptions<Pipe> { Recursive = true }).BreadthFirstIterate((node, route) => routes.Add(string.Join(",", route.Select(n => n.Id))));
            // The route handed to the callback for the last node, D, lists A, B, C: it runs from
            // the root up to the node's parent.
            Assert.Equal(string.Join(",", pipes.Take(3).Select(p => p.Id.IntegerValue)), routes.Last());
            var depth = new List<int>();
            // Here the depth-first callback also reports the root, with an empty route. The counts
            // 0, 1, 1, 2 belong to B, A, C and D.
            graph.DepthFirstIterate((node, route) => depth.Add(route.Count));
            Assert.Equal(new[] { 0, 1, 1, 2 }, depth);
            Assert.Equal(pipes[3].Id.IntegerValue, graph.DepthFirstSearchForFirstOccurrence(n => n.Curve.GetLength() > 9.9 && n.Id != pipes[1].Id.IntegerValue && n.Id != pipes[0].Id.IntegerValue && n.Id != pipes[2].Id.IntegerValue).Id);
            // A comes before C in breadth order, so it is the first node that is not B.
            Assert.Equal(pipes[0].Id.IntegerValue, graph.BreadthFirstSearchForFirstOccurrence(n => n.Id != pipes[1].Id.IntegerValue).Id);
            // Both searches with an always-true predicate return all 4 nodes, root included.
            Assert.Equal(4, graph.BreadthFirstSearch(n => true).Count());
            Assert.Equal(4, graph.DepthFirstSearch(n => true).Count());
            // A graph from C's end at P(20, 10) takes in D but not B.
            var oneSide = pipes[2].GetConnectedCurveGraph(P(20, 10), new SearchConnectedMEPCurveOptions<Pipe> { Recursive = true });
            Assert.False(oneSide.Contains(pipes[1]));
            Assert.True(oneSide.Contains(pipes[3]));

        }

        [Fact]
        public void ALoopThroughTheStartIsWalkedOnceAndItsCurvesCarryARing()
        {
            // A, B, C, D round a square; a cross at the origin joins D, A, a tail R and a stub S.
            var square = new[] { P(0, 0), P(10, 0), P(10, 10), P(0, 10) };
            // Duct i runs from corner i to corner i + 1 mod 4, so the last one returns to the
            // origin and closes the square.
            var ducts = Enumerable.Range(0, 4).Select(i => Duct.Create(_document, square[i], square[(i + 1) % 4], ConnectorProfileType.Round, 1, 1)).ToList();
            for (var i = 1; i < 4; i++)
            {
                Join(ducts[i - 1], ducts[i], square[i]);
            }

            var tail = Duct.Create(_document, P(-5, 0), P(0, 0), ConnectorProfileType.Round, 1, 1);
            var stub = Duct.Create(_document, P(0, -5), P(0, 0), ConnectorProfileType.Round, 1, 1);
            _document.Create.NewCrossFitting(ducts[3].GetConnectorNearestToPoint(P(0, 0)), ducts[0].GetConnectorNearestToPoint(P(0, 0)),
                tail.GetConnectorNearestToPoint(P(0, 0)), stub.GetConnectorNearestToPoint(P(0, 0)));
            var recursive = new SearchConnectedMEPCurveOptions<Duct> { Recursive = true };
            IEnumerable<int> Ids(IEnumerable<Duct> found) => found.Select(d => d.Id.IntegerValue).OrderBy(id => id);

            // The ids are sorted and compared as lists, so a duct reached twice around the loop
            // would fail the check. From A, the other three ducts plus the tail and stub each
            // appear once.
            Assert.Equal(Ids(ducts.Skip(1).Concat(new[] { tail, stub })), Ids(ducts[0].GetConnectedCurves(recursive)));
            Assert.Equal(Ids(ducts.Concat(new[] { stub })), Ids(tail.GetConnectedCurves(P(0, 0), recursive)));
            var graph = ducts[0].GetConnectedCurveGraph(recursive);
            // Only the four square ducts carry a ring; the tail and the stub have none.
            Assert.All(ducts.Concat(new[] { tail, stub }), duct => Assert.Equal(ducts.Contains(duct), graph.Context.AllNodes.Any(n => n.Curve.Id == duct.Id && n.Rings.Any())));
        }

        [Fact]
        public void AreConnectedAndConnectorHelpers()
        {
            var pipes = Chain();
            // B and C are directly joined, so they count as connected. B, C and D form a chain yet
            // give false, and A and B give false because they meet only through the elbow.
            Assert.True(new[] { pipes[1], pipes[2] }.AreConnected());
            Assert.False(new[] { pipes[1], pipes[2], pipes[3] }.AreConnected());
            Assert.False(new[] { pipes[0], pipes[1] }.AreConnected());
            var end = pipes[0].GetConnectorNearestToPoint(P(10, 0));
            // A's end at the elbow has no directly connected curve. Its coupled connector belongs
            // to the elbow family instance.
            Assert.Null(end.GetConnectedCurve());
            Assert.IsType<FamilyInstance>(end.GetCoupledConnector().Owner);
            Assert.Equal(pipes[2].Id, pipes[1].GetConnectorNearestToPoint(P(10, 10)).GetConnectedCurve().Id);
            // The same connector reached two ways counts as equal, while B's connector at the same
            // point does not.
            Assert.True(end.IsEqualTo(pipes[0].GetConnectorFarthestToPoint(P(0, 0))));
            Assert.False(end.IsEqualTo(pipes[1].GetConnectorNearestToPoint(P(10, 0))));
            Assert.True(end.IsPhysical());
        }
    }

    /// <summary>
    /// Tests of the transaction helpers and of the family instance connector and base-curve
    /// extensions.
    /// </summary>
    public class TransactionAndInstanceTests
    {
        private readonly Document _document = NewDocument();

        [Fact]
        public void Transaction_CommitsOrRollsBackAndRunsInsideTheCallers()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            Pipe made = null;
            // A true result commits the work; a false result rolls it back and is returned, so the
            // second copy disappears.
            Assert.True(_document.Transaction(() => (made = pipe.Copy()) != null, new TransactionOptions("t")));
            Assert.True(made.IsValidObject);
            Assert.False(_document.Transaction(() => (made = pipe.Copy()) == null, new TransactionOptions("t")));
            Assert.Null(_document.GetElement(made.Id));
            Assert.True(_document.Transaction(() => { }, new TransactionOptions("t")));
            // The exception escapes and the break is rolled back, so the pipe keeps its length of
            // 10.
            Assert.Throws<InvalidOperationException>(() => _document.Transaction(() =>
            {
                pipe.BreakAt(P(5, 0), new BreakMEPCurveOptions());
                throw new InvalidOperationException();
            }, new TransactionOptions("t")));
            Assert.Equal(10, pipe.GetLength(), 9);
            // Only the first committed copy remains; the rolled-back copy and the break's piece
            // are both gone.
            Assert.Single(new FilteredElementCollector(_document).OfClass(typeof(Pipe)).Where(p => p.Id != made.Id && p.Id != pipe.Id));
            Assert.Throws<InvalidOperationException>(() => _document.Transaction<int>(() => throw new InvalidOperationException(), new TransactionOptions("t")));
            Assert.True(_document.Transaction(() => true, new TransactionOptions("none left open")));
            Assert.Equal(7, _document.Transaction(() => 7, new TransactionOptions("t")));

            var outer = new Transaction(_document, "outer");
            outer.Start();
            // While the outer transaction is open, null options run the action inside it, and a
            // SubTransaction can nest there too.
            Assert.True(_document.Transaction(() => true, null));
            Assert.Equal(3, _document.Transaction(() => _document.SubTransaction(() => 3), null));
            // Asking for a new named transaction while the outer one is open raises the Revit
            // exception.
            Assert.Throws<Autodesk.Revit.Exceptions.InvalidOperationException>(() => _document.Transaction(() => true, new TransactionOptions("inner")));
            Assert.Same(_document, _document.SubTransaction(() => pipe.Offset(P(0, 1))));
            // The failing sub-transaction's offset is rolled back, so after the commit only the
            // first offset of 1 remains.
            Assert.Throws<InvalidOperationException>(() => _document.SubTransaction(() =>
            {
                pipe.Offset(P(0, 1));
                throw new InvalidOperationException();
            }));
            outer.Commit();
            Assert.True(pipe.GetEndPoint(0).IsAlmostEqualTo(P(0, 1)));
            // With no transaction open, SubTransaction throws.
            Assert.Throws<Autodesk.Revit.Exceptions.InvalidOperationException>(() => _document.SubTransaction(() => { }));
        }

        [Fact]
        public void Transaction_TheFailuresPreprocessorCanRollItBack()
        {
            // A preprocessor that returns ProceedWithRollBack makes the helper report false.
            Assert.False(_document.Transaction(() => true, new TransactionOptions("t", new RollBack())));
        }

        private class RollBack : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor) => FailureProcessingResult.ProceedWithRollBack;
        }

        [Fact]
        public void FamilyInstance_ConnectorsAndBaseCurve()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            var tee = ((PipeType)_document.GetElement(pipe.GetTypeId())).Tee;
            var instance = _document.Create.NewFamilyInstance(P(5, 5), tee, StructuralType.NonStructural);
            // The tee's connectors sit 0.5 from its insertion point, one per direction, giving 3
            // in all with no filter.
            Assert.True(instance.GetConnectorClosestToPoint(P(5, 9)).Origin.IsAlmostEqualTo(P(5, 5.5)));
            Assert.True(instance.GetConnectorFarthestToPoint(P(0, 5)).Origin.IsAlmostEqualTo(P(5.5, 5)));
            Assert.Single(instance.GetPhysicalConnectors(c => c.CoordinateSystem.BasisZ.IsAlmostEqualTo(XYZ.BasisY)));
            Assert.Equal(3, instance.GetPhysicalConnectors(null).Count());
            // A point-placed instance has no base curve, and SetBaseCurve just returns it.
            Assert.Null(instance.GetBaseCurve());

            var onCurve = _document.Create.NewFamilyInstance(Line.CreateBound(P(0, 0), P(4, 0)), tee, null, StructuralType.Beam);
            Assert.True(onCurve.GetBaseCurve<Line>().GetEndPoint(1).IsAlmostEqualTo(P(4, 0)));
            Assert.Same(instance, instance.SetBaseCurve(Line.CreateBound(P(0, 0), P(4, 0))));
            onCurve.SetBaseCurve(Line.CreateBound(P(0, 1), P(4, 1)));
            Assert.True(onCurve.GetBaseCurve<Line>().GetEndPoint(0).IsAlmostEqualTo(P(0, 1)));
        }
    }
}
