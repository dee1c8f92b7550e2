using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Braletor.Galrovio.Revit.Connectors;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Interfaces;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Revit.Tests;
using Braletor.Galrovio.Tools.IoC;
using Xunit;
using static Braletor.Galrovio.Revit.UnitTests.TestHost;

namespace Braletor.Galrovio.Revit.UnitTests
{
    public class ConnectTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test works in its own document and
        /// fittings or routing rules added in one test never reach another.
        /// </summary>
        private readonly Document _document = NewDocument();

        /// <summary>
        /// Shared by every test that passes no options of its own; the rail test passes its own
        /// angle instead.
        /// </summary>
        private static readonly MEPCurveConnectOptions Options = new MEPCurveConnectOptions();

        /// <summary>Connects the two curves as the command joins them.</summary>
        private void Connect<T>(T curve, T another, MEPCurveConnectOptions options = null) where T : MEPCurve
        {
            // Asserting CanConnect first means a pair that the check refuses fails here, before
            // any transaction starts.
            Assert.True(curve.CanConnect(another, options ?? Options));
            _document.Transaction(() => curve.Connect(another, options ?? Options), new TransactionOptions("连接管线"));
        }

        /// <summary>
        /// Every FamilyInstance in the document. These tests place no instances themselves, so this
        /// is the set of fittings the joins created.
        /// </summary>
        private List<FamilyInstance> Fittings() => new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();

        /// <summary>The curves that the fitting's connectors are connected to.</summary>
        private static List<ElementId> Joined(FamilyInstance fitting) =>
            fitting.GetConnectors().Select(c => c.GetConnectedCurve()?.Id).ToList();

        /// <summary>
        /// All curves of one class, so pieces created when a curve is split or copied are counted
        /// alongside the originals.
        /// </summary>
        private List<T> Curves<T>() where T : MEPCurve => new FilteredElementCollector(_document).OfClass(typeof(T)).Cast<T>().ToList();

        [Fact]
        public void Elbow_RightAngle_PlacesTheTypesElbowBetweenTheEnds()
        {
            // The runs' lines cross at (10, 0), 2 past a's end and 2 before b's start, so neither
            // curve contains the point and an elbow goes there.
            var a = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            var b = Pipe.Create(_document, P(10, 2), P(10, 10), 0.5);
            Connect(a, b);
            var elbow = Assert.Single(Fittings());
            Assert.Same(((PipeType)_document.GetElement(a.GetTypeId())).Elbow, elbow.Symbol);
            // The elbow's connectors are listed with the first argument's curve first, then the
            // second's.
            Assert.Equal(new[] { a.Id, b.Id }, Joined(elbow));
            Assert.True(((LocationPoint)elbow.Location).Point.IsAlmostEqualTo(P(10, 0)));
        }

        [Fact]
        public void Elbow_Obtuse_PlacesAnElbow()
        {
            // b runs along (1, 1) from (10, 2), so its line meets a's axis at (8, 0). Seen from
            // that point, a lies along (-1, 0) and b along (1, 1), 135 degrees apart.
            var a = Duct.Create(_document, P(0, 0), P(6, 0), ConnectorProfileType.Rectangular, 1, 0.5);
            var b = Duct.Create(_document, P(10, 2), P(20, 12), ConnectorProfileType.Rectangular, 1, 0.5);
            Connect(a, b);
            Assert.Equal(new[] { a.Id, b.Id }, Joined(Assert.Single(Fittings())));
        }

        [Fact]
        public void Elbow_Acute_JoinsACopyOfTheThinnerCurveToBoth()
        {
            // b's line y = 8 - x meets a's axis at (8, 0). From there a lies along (-1, 0) and b
            // along (-1, 1), only 45 degrees apart. a's width of 1 makes it the thinner run.
            var a = CableTray.Create(_document, P(0, 0), P(6, 0), 1, 0.5);
            var b = CableTray.Create(_document, P(6, 2), P(0, 8), 2, 0.5);
            Connect(a, b);
            var trays = Curves<CableTray>();
            Assert.Equal(3, trays.Count);
            var copy = trays.Single(t => t.Id != a.Id && t.Id != b.Id);
            Assert.Equal(1, copy.Width);
            Assert.Equal(2, Fittings().Count);
            // The copy never touches a directly. It meets both runs through the two fittings, and
            // both fittings hold the copy.
            Assert.True(new[] { copy, a }.AreConnected() == false && Fittings().All(f => Joined(f).Contains(copy.Id)));
            Assert.Contains(Fittings(), f => Joined(f).Contains(a.Id));
            Assert.Contains(Fittings(), f => Joined(f).Contains(b.Id));
        }

        [Fact]
        public void Tee_Perpendicular_BreaksTheMainRunAndTurnsTheTeeToTheBranch()
        {
            // The branch's line x = 5 meets the main run at (5, 0), strictly inside it, so the
            // main run must be broken there.
            var main = Duct.Create(_document, P(0, 0), P(10, 0), ConnectorProfileType.Rectangular, 2, 1);
            var branch = Duct.Create(_document, P(5, -2), P(5, -8), ConnectorProfileType.Rectangular, 1, 0.5);
            Connect(main, branch);
            var ducts = Curves<Duct>();
            Assert.Equal(3, ducts.Count);
            var tee = Assert.Single(Fittings());
            // Comparing the sorted ids shows that the tee holds exactly the three ducts and
            // nothing else.
            Assert.Equal(ducts.Select(d => d.Id).OrderBy(i => i.IntegerValue), Joined(tee).OrderBy(i => i.IntegerValue));
            var outlet = tee.GetConnectors().Single(c => c.GetConnectedCurve().Id == branch.Id);
            // The branch lies at negative y, so the outlet facing it points along -Y.
            Assert.True(outlet.CoordinateSystem.BasisZ.IsAlmostEqualTo(-XYZ.BasisY));
            Assert.Equal(1, outlet.Width);
            Assert.Equal(2, tee.GetConnectors().Single(c => c.GetConnectedCurve().Id == main.Id).Width);
            // The original main keeps the piece from 0 to 5; the piece from 5 to 10 is the new
            // duct.
            Assert.True(main.GetEndPoint(1).IsAlmostEqualTo(P(5, 0)));
        }

        [Fact]
        public void Tee_ThePreferredTeeWithItsRunConnectorsFirstAndThirdSizedToTheLargestPipe()
        {
            var main = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            var branch = Pipe.Create(_document, P(5, 2), P(5, 8), 0.25);
            // This family is reachable only through the Junctions rule added below, so the fitting
            // having this symbol shows that the routing preference is chosen before the type's own
            // tee.
            var tee = new Family(_document, "Tee - outlet second", BuiltInCategory.OST_PipeFitting).AddSymbol("Standard");
            tee.Activate();
            foreach (var direction in new[] { -XYZ.BasisX, XYZ.BasisY, XYZ.BasisX })
            {
                // Connectors are added in the order -X, +Y, +X. The second one therefore faces +Y,
                // where the branch rises from (5, 2).
                tee.AddConnector(direction * 0.5, direction, Domain.DomainPiping, ConnectorProfileType.Round);
            }

            ((PipeType)_document.GetElement(main.GetTypeId())).RoutingPreferenceManager.AddRule(RoutingPreferenceRuleGroupType.Junctions, new RoutingPreferenceRule(tee.Id, "first"));
            Connect(main, branch);
            var fitting = Assert.Single(Fittings());
            Assert.Same(tee, fitting.Symbol);
            Assert.Equal(3, Joined(fitting).Distinct().Count(id => id != null));
            Assert.Equal(branch.Id, fitting.GetConnectors().ElementAt(1).GetConnectedCurve().Id);
            Assert.All(fitting.GetConnectors(), c => Assert.Equal(0.25, c.Radius));
        }

        [Fact]
        public void Tee_AJunctionWithTwoConnectorsGivesATakeoff()
        {
            var main = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            var branch = Pipe.Create(_document, P(5, 2), P(5, 8), 0.25);
            var type = (PipeType)_document.GetElement(main.GetTypeId());
            // Assigning the type's transition symbol as its tap gives this test a loaded tap
            // family without building one.
            type.PreferredJunctionType = JunctionType.Tap;
            type.Tap = type.Transition;
            Connect(main, branch);
            var pipes = Curves<Pipe>();
            Assert.Equal(2, pipes.Count);
            // A tap leaves the main run whole: its ends stay at 0 and 10 and no pipe is added.
            Assert.True(main.GetEndPoint(0).IsAlmostEqualTo(P(0, 0)) && main.GetEndPoint(1).IsAlmostEqualTo(P(10, 0)));
            var takeoff = Assert.Single(Fittings());
            Assert.Same(type.Tap, takeoff.Symbol);
            Assert.Equal(new[] { branch.Id, main.Id }, Joined(takeoff));
        }

        [Fact]
        public void Tee_NotPerpendicular_LaysACopyOfTheBranchOntoTheMainRun()
        {
            // The branch runs along (1, 1) from (6, 2), so its line meets the main run at (4, 0)
            // at 45 degrees rather than square.
            var main = Conduit.Create(_document, P(0, 0), P(10, 0), 0.1);
            var branch = Conduit.Create(_document, P(6, 2), P(10, 6), 0.05);
            Connect(main, branch);
            var conduits = Curves<Conduit>();
            // Four conduits: the two halves of the main run, the branch, and a new piece at the
            // branch's size.
            Assert.Equal(4, conduits.Count);
            var piece = conduits.Single(c => c.Diameter == 0.05 && c.Id != branch.Id);
            Assert.True(piece.GetBaseCurve<Line>().Direction.IsParalleledWith(XYZ.BasisY));
            Assert.Equal(2, Fittings().Count);
            // One three-way fitting joins the new piece to the main run, and a two-way fitting
            // joins the piece to the branch in either connector order.
            Assert.Contains(Fittings(), f => f.GetConnectors().Count() == 3 && Joined(f).Contains(piece.Id) && Joined(f).Contains(main.Id));
            Assert.Contains(Fittings(), f => Joined(f).SequenceEqual(new[] { piece.Id, branch.Id }) || Joined(f).SequenceEqual(new[] { branch.Id, piece.Id }));
        }

        [Fact]
        public void Cross_BreaksBothAndConnectsTheFourHalves()
        {
            // Both round ducts pass through (5, 0), the midpoint of each, so both must be split.
            var a = Duct.Create(_document, P(0, 0), P(10, 0), ConnectorProfileType.Round, 1, 0);
            var b = Duct.Create(_document, P(5, -5), P(5, 5), ConnectorProfileType.Round, 1, 0);
            Connect(a, b);
            var cross = Assert.Single(Fittings());
            Assert.Equal(4, Joined(cross).Distinct().Count(id => id != null));
            // The four halves are the two originals shortened plus one new piece from each.
            Assert.Equal(4, Curves<Duct>().Count);
        }

        [Fact]
        public void Transition_BetweenSizesThatDiffer()
        {
            // The runs are collinear with a 2 ft gap between 4 and 6, and their sizes of 0.5 and
            // 0.25 differ, so only a transition is needed.
            var a = Pipe.Create(_document, P(0, 0), P(4, 0), 0.5);
            var b = Pipe.Create(_document, P(6, 0), P(10, 0), 0.25);
            Connect(a, b);
            var transition = Assert.Single(Fittings());
            Assert.Same(((PipeType)_document.GetElement(a.GetTypeId())).Transition, transition.Symbol);
            Assert.Equal(new[] { a.Id, b.Id }, Joined(transition));
        }

        [Fact]
        public void Merge_OneCurveSpansBothAndTheOuterNeighboursAreReconnected()
        {
            var left = CableTray.Create(_document, P(-5, 0), P(0, 0), 1, 0.5);
            var a = CableTray.Create(_document, P(0, 0), P(4, 0), 1, 0.5);
            var b = CableTray.Create(_document, P(6, 0), P(10, 0), 1, 0.5);
            var right = CableTray.Create(_document, P(10, 0), P(15, 0), 1, 0.5);
            // Outer neighbours are joined first, so the merge has existing connections at both far
            // ends to carry over.
            left.GetConnectorNearestToPoint(P(0, 0)).ConnectTo(a.GetConnectorNearestToPoint(P(0, 0)));
            b.GetConnectorNearestToPoint(P(10, 0)).ConnectTo(right.GetConnectorNearestToPoint(P(10, 0)));
            Connect(a, b);
            // b is deleted and a is stretched from 0 to 10. The 9 compares the length to nine
            // decimal places.
            Assert.False(b.IsValidObject);
            Assert.Equal(10, a.GetLength(), 9);
            Assert.True(new[] { left, a }.AreConnected() && new[] { a, right }.AreConnected());
            // A merge places no fitting: the single tray meets its neighbours directly.
            Assert.Empty(Fittings());
        }

        [Fact]
        public void Rail_JoinsParallelRunsThroughACopyTiltedAtTheOptionsAngle()
        {
            // The runs are parallel, 5 apart in y, with a 5 gap in x. The copy from (10, 0) to
            // (15, 5) rises 5 over 5, which is the pi/4 angle the options ask for.
            var a = Pipe.Create(_document, P(0, 0), P(10, 0), 0.5);
            var b = Pipe.Create(_document, P(15, 5), P(25, 5), 0.5);
            Connect(a, b, new MEPCurveConnectOptions { Angle = Math.PI / 4 });
            var copy = Curves<Pipe>().Single(p => p.Id != a.Id && p.Id != b.Id);
            var line = copy.GetBaseCurve<Line>();
            Assert.True(line.GetEndPoint(0).IsAlmostEqualTo(P(10, 0)) && line.GetEndPoint(1).IsAlmostEqualTo(P(15, 5)));
            Assert.Equal(2, Fittings().Count);
            Assert.All(Fittings(), f => Assert.Contains(copy.Id, Joined(f)));

            var tilted = Pipe.Create(_document, P(15, 5, 5), P(25, 5, 5), 0.5);
            var overlapping = Pipe.Create(_document, P(5, 5), P(15, 5), 0.5);
            // With the shared options, a run offset in both y and z is refused. So is one whose x
            // range of 5 to 15 overlaps a's 0 to 10.
            Assert.False(a.CanConnect(tilted, Options));
            Assert.False(a.CanConnect(overlapping, Options));
        }

        [Fact]
        public void NonCoplanar_RoundAlongTheCommonPerpendicularOrByABridge()
        {
            // The common perpendicular runs from (5, 0, 0) to (5, 0, 3), and both feet lie inside
            // their runs. The riser therefore meets each run through a three-way fitting.
            var a = Pipe.Create(_document, P(0, 0, 0), P(10, 0, 0), 0.5);
            var b = Pipe.Create(_document, P(5, -5, 3), P(5, 5, 3), 0.5);
            Connect(a, b);
            var riser = Curves<Pipe>().Single(p => p.GetBaseCurve<Line>().Direction.IsParalleledWith(XYZ.BasisZ));
            Assert.Equal(2, Fittings().Count(f => Joined(f).Contains(riser.Id) && f.GetConnectors().Count() == 3));

            // Here the perpendicular foot on c is (12, 20, 0), beyond c's end at 10. The foot on d
            // lies inside d, so c is extended to that foot.
            var c = Pipe.Create(_document, P(0, 20, 0), P(10, 20, 0), 0.25);
            var d = Pipe.Create(_document, P(12, 15, 3), P(12, 25, 3), 0.25);
            Connect(c, d);
            Assert.True(c.GetEndPoint(1).IsAlmostEqualTo(P(12, 20, 0)));
            // The y above 19 keeps out the riser at y = 0 found above.
            var bridge = Curves<Pipe>().Single(p => p.Id != c.Id && p.Id != d.Id && p.GetBaseCurve<Line>().GetEndPoint(0).Y > 19 && p.GetBaseCurve<Line>().Direction.IsParalleledWith(XYZ.BasisZ));
            Assert.Contains(Fittings(), f => Joined(f).Contains(bridge.Id) && Joined(f).Contains(c.Id));
            Assert.Contains(Fittings(), f => Joined(f).Contains(bridge.Id) && Joined(f).Contains(d.Id));

            // Neither foot on its run and the second curve thinner: each run is trimmed and joined to the bridge once.
            var e = Pipe.Create(_document, P(0, 40, 0), P(10, 40, 0), 0.5);
            var f = Pipe.Create(_document, P(12, 42, 3), P(12, 50, 3), 0.25);
            Connect(e, f);
            // The y above 39 keeps out the vertical pieces at y = 0 and y = 20 from the earlier
            // pairs.
            var eBridge = Curves<Pipe>().Single(p => p.GetBaseCurve<Line>().GetEndPoint(0).Y > 39 && p.GetBaseCurve<Line>().Direction.IsParalleledWith(XYZ.BasisZ));
            Assert.Single(Fittings(), fitting => Joined(fitting).Contains(eBridge.Id) && Joined(fitting).Contains(e.Id));
            Assert.Single(Fittings(), fitting => Joined(fitting).Contains(eBridge.Id) && Joined(fitting).Contains(f.Id));
        }

        [Fact]
        public void NonCoplanar_RectangularThroughABridgeSizedFromATestElbowAndTee()
        {
            // The perpendicular from (12, 0, 0) to (12, 0, 3) falls past a's end and inside b, and
            // both ducts are rectangular.
            var a = Duct.Create(_document, P(0, 0, 0), P(10, 0, 0), ConnectorProfileType.Rectangular, 1, 0.5);
            var b = Duct.Create(_document, P(12, -5, 3), P(12, 5, 3), ConnectorProfileType.Rectangular, 1, 0.5);
            Connect(a, b);
            Assert.Equal(5, Curves<Duct>().Count);
            // No fitting is left with an unconnected connector.
            Assert.All(Fittings(), f => Assert.DoesNotContain(null, Joined(f)));
            Assert.Equal(3, Fittings().Count);
            // a's end ends 0.01 short of its original 10.
            Assert.True(a.GetEndPoint(1).IsAlmostEqualTo(P(9.99, 0, 0)));
            Assert.True(a.GetConnectors().Any(c => c.IsConnected) && b.GetConnectors().Any(c => c.IsConnected));
        }

        [Fact]
        public void Errors_KindsMissingFittingsAndNoConnector()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            var duct = Duct.Create(_document, P(10, 2), P(10, 10), ConnectorProfileType.Round, 1, 0);
            // Casting to MEPCurve lets both curves share one type argument, so the check runs and
            // throws. Assert.Throws needs exactly this exception type, not a subclass of it.
            Assert.Equal("Two curves must be the same type", Assert.Throws<ArgumentException>(() => ((MEPCurve)pipe).CanConnect(duct, Options)).Message);

            var type = (PipeType)_document.GetElement(pipe.GetTypeId());
            // With every fitting slot of the type emptied, each geometry below reports its own
            // missing fitting, and the wording differs between loaded and default fittings.
            type.Elbow = type.Tee = type.Cross = type.Transition = null;
            string Fails(Pipe a, Pipe b) => Assert.Throws<InvalidOperationException>(() => a.Connect(b, Options)).Message;
            // Same layout as the first elbow test.
            Assert.Equal("No elbow loaded to create the connection", Fails(pipe, Pipe.Create(_document, P(10, 2), P(10, 10), 0.5)));
            // x = 4 lies inside the 0 to 8 run, so the join needs a tee.
            Assert.Equal("Default tee not set to create the connection", Fails(pipe, Pipe.Create(_document, P(4, 2), P(4, 10), 0.5)));
            // These two runs cross at (25, 0), so the join needs a cross.
            Assert.Equal("No cross loaded to create the connection", Fails(Pipe.Create(_document, P(20, 0), P(30, 0), 0.5), Pipe.Create(_document, P(25, -5), P(25, 5), 0.5)));
            // A collinear pair of sizes 0.5 and 0.25, so the join needs a transition.
            Assert.Equal("Default transition not set to create the connection", Fails(Pipe.Create(_document, P(40, 0), P(44, 0), 0.5), Pipe.Create(_document, P(46, 0), P(50, 0), 0.25)));

            // The runs are parallel but offset 5 in both y and z. CanConnect refuses them, while
            // Connect still tries and throws, and the context built for them has a zero direction
            // from the first joint.
            var far = Pipe.Create(_document, P(0, 5, 5), P(10, 5, 5), 0.5);
            var parallel = Pipe.Create(_document, P(15, 10, 10), P(25, 10, 10), 0.5);
            Assert.False(far.CanConnect(parallel, Options));
            Assert.Equal("No connector is found for the given context", Assert.Throws<NotImplementedException>(() => far.Connect(parallel, Options)).Message);
            Assert.True(new MEPCurveConnectContext<Pipe>(far, parallel, Options).DirectionFromJoint1.IsZeroLength());
        }

        [Fact]
        public void PartProvider_RoutingPreferenceFirstThenTheTypesDefault()
        {
            var pipe = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            Assert.Equal(8, pipe.GetLength());
            var provider = SimpleContainer.Container.GetService<IMEPCurveConnectPartProvider>();
            var type = (PipeType)_document.GetElement(pipe.GetTypeId());
            // With no routing rule, the type's own elbow is returned.
            Assert.Same(type.Elbow, provider.GetElbow(pipe, pipe, Options));
            var preferred = new Family(_document, "Preferred elbow", BuiltInCategory.OST_PipeFitting).AddSymbol("90");
            type.RoutingPreferenceManager.AddRule(RoutingPreferenceRuleGroupType.Elbows, new RoutingPreferenceRule(preferred.Id, "first"));
            // Once an Elbows rule exists, its symbol wins over the type's elbow.
            Assert.Same(preferred, provider.GetElbow(pipe, pipe, Options));

            Assert.Same(type.Tee, provider.GetTee(pipe, pipe, pipe, Options));
            type.PreferredJunctionType = JunctionType.Tap;
            // With the junction set to Tap and no tap loaded, GetTee gives null rather than
            // falling back to the tee.
            Assert.Null(provider.GetTee(pipe, pipe, pipe, Options));
            type.Tap = type.Transition;
            Assert.Same(type.Tap, provider.GetTee(pipe, pipe, pipe, Options));
            Assert.Same(type.Tap, provider.GetTap(pipe, Options));
            // Pipes get no union from the provider in this document.
            Assert.Null(provider.GetUnion(pipe, pipe, pipe, Options));

            var tray = CableTray.Create(_document, P(0, 0), P(8, 0), 1, 0.5);
            Assert.Same(((CableTrayType)_document.GetElement(tray.GetTypeId())).Cross, provider.GetCross(tray, tray, tray, tray, Options));
            // A pipe and a cable tray together are not a valid set for the provider.
            Assert.False(provider.IsValid(Options, pipe, tray));
        }
    }

    public class CommandTests
    {
        /// <summary>
        /// Each test has its own document, but App and UIApp come from TestHost statically, so the
        /// pick queue checked below belongs to the application.
        /// </summary>
        private readonly Document _document = NewDocument();

        /// <summary>Starts the command as Revit does, runs the events it raises, and gives what it printed.</summary>
        private static string Run() => Output(() =>
        {
            // Execute takes the message by reference, so it needs a variable even though its value
            // is never read.
            var message = string.Empty;
            Assert.Equal(Result.Succeeded, ((IExternalCommand)new MEPCurveConnectCommandTest()).Execute(new ExternalCommandData { Application = UIApp }, ref message, new ElementSet()));
            // RunPending empties the queue before running handlers, so an event raised while
            // handling is left for the next pass. The loop stops only after a pass that runs
            // nothing.
            while (ExternalEvent.RunPending(UIApp) > 0)
            {
            }
        });

        [Fact]
        public void Command_ConnectsEachPickedPairUntilTheUserCancels()
        {
            var a = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            var b = Pipe.Create(_document, P(10, 2), P(10, 10), 0.5);
            var c = Pipe.Create(_document, P(0, 20), P(8, 20), 0.5);
            var duct = Duct.Create(_document, P(10, 22), P(10, 30), ConnectorProfileType.Round, 1, 0);
            var d = Pipe.Create(_document, P(10, 22), P(10, 30), 0.5);
            // a, b and c, d repeat the first elbow test's layout, 20 higher in y for the second
            // pair. The duct sits exactly where d does, so only d can join c.
            Pick(a, b, c, duct, c, d);
            // The picks run out and the command ends by cancelling. The empty output shows that
            // neither the cancel nor the duct pick printed anything.
            Assert.Equal(string.Empty, Run());
            Assert.Equal(2, new FilteredElementCollector(_document).OfClass(typeof(FamilyInstance)).Count());
            Assert.True(a.GetConnectorNearestToPoint(P(8, 0)).IsConnected && d.GetConnectorNearestToPoint(P(10, 22)).IsConnected);
            Assert.Empty(App.Picks);
        }

        [Fact]
        public void Command_ShowsAnyOtherFailure()
        {
            var a = Pipe.Create(_document, P(0, 0), P(8, 0), 0.5);
            var b = Pipe.Create(_document, P(10, 2), P(10, 10), 0.5);
            ((PipeType)_document.GetElement(a.GetTypeId())).Elbow = null;
            Pick(a, b, a, b);
            // The stub dialog writes "[title] text", so this finds a dialog titled Error that
            // carries the exception.
            Assert.Contains("[Error] System.InvalidOperationException: No elbow loaded to create the connection", Run());
            // Two picks remain, so the command stopped after the first failed pair and never took
            // the second.
            Assert.Equal(2, App.Picks.Count);
        }
    }
}
