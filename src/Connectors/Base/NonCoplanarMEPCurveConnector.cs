/*
 * Joins two straight MEP curves whose base lines do not lie in one plane by adding a short
 * connecting piece between them, and uses the common perpendicular of the two base lines to decide
 * which curve is the main run and which is the branch. CanConnect gates the work. Elliptical
 * profiles get a bridge built by GetBridgeCurveLine. Oval and rectangular profiles go through
 * GeneralConnect, which first shifts the main line sideways by an allowance measured from
 * temporary elbow and tee instances. Except when both perpendicular feet lie on their own
 * segments, the existing curves' base lines are rewritten in place before Connect joins the new
 * copy and the trimmed curves.
 */
#region Namespaces

using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Enums;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Tools.Extensions;
#endregion

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// Represents a connector between non coplanar mep curves.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    internal abstract class NonCoplanarMEPCurveConnector<T> : LinearMEPCurveConnector<T> where T : MEPCurve
    {
        #region Methods

        /// <summary>
        /// Accepts only pairs that the base connector accepts, whose base lines are not coplanar
        /// and that pass CanNonCoplanarConnect. The &amp;&amp; chain stops at the first false, so
        /// CanNonCoplanarConnect only runs for non-coplanar pairs.
        /// </summary>
        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            return base.CanConnect(context) && !context.Line1.IsCoplanarWith(context.Line2)
                && this.CanNonCoplanarConnect(context);
        }

        protected override void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            // The layout depends on the two ends of the common perpendicular: joint1 is where it
            // meets Line1 and joint2 where it meets Line2. ContainsPoint then tells whether each
            // of these feet falls on its own segment.
            var commonPerpendicularLine = context.Line1.GetCommonPerpendicularLineWith(context.Line2);
            var joint1 = commonPerpendicularLine.GetJointWith(context.Line1);
            var joint2 = commonPerpendicularLine.GetJointWith(context.Line2);

            // When both feet fall on their segments, one straight piece of the thinner curve laid
            // along the common perpendicular reaches both curves. Extend is given the negative
            // DistinctDistance at both ends, and both curves are then connected to that piece.
            if (context.Line1.ContainsPoint(joint1, true, false) && context.Line2.ContainsPoint(joint2, true, false))
            {
                var line = commonPerpendicularLine.Extend(LineExtendPosition.Both, -Constants.DistinctDistance);
                var teeBranch = context.ThinnerCurve.Copy().SetBaseLine(line);
                teeBranch.Connect(context.Curve1, context.Options);
                teeBranch.Connect(context.Curve2, context.Options);

                return;
            }

            // True when exactly one foot lies on its segment. Then the curve holding its foot
            // becomes the main run and the other becomes the branch, which also gives its size to
            // the bridge. When neither foot lies on its segment, Curve2 is the main run, Curve1 is
            // the branch and context.ThinnerCurve is copied.
            var isOneFootOnItsRun = context.Line1.ContainsPoint(joint1, true, false) ^ context.Line2.ContainsPoint(joint2, true, false);

            var mainCurve = isOneFootOnItsRun ? context.Line1.ContainsPoint(joint1, true, false) ? context.Curve1: context.Curve2 : context.Curve2;
            var branchCurve = isOneFootOnItsRun ? context.Line1.ContainsPoint(joint1, true, false) ? context.Curve2 : context.Curve1 : context.Curve1;
            var thinnerCurve = isOneFootOnItsRun ? branchCurve : context.ThinnerCurve;
            var mainCurveLine = mainCurve.GetBaseCurve<Line>();
            var branchCurveLine = branchCurve.GetBaseCurve<Line>();
            // The bridge is a copy of thinnerCurve laid on the line that GetBridgeCurveLine builds
            // between the main and branch lines at the options' angle.
            var bridgeLine = this.GetBridgeCurveLine(mainCurveLine, branchCurveLine, context.Options.Angle);
            var bridgeCurve = thinnerCurve.Copy().SetBaseLine(bridgeLine);
            var bridgeJoint1 = branchCurveLine.GetJointWith(bridgeLine);
            // The branch keeps whichever endpoint is farther from the perpendicular's first
            // endpoint and is cut back to where it meets the bridge. The main run keeps its full
            // length when its own foot lies on it; it is trimmed the same way only when neither
            // foot does.
            var branchCurveJoint = commonPerpendicularLine.GetEndPoint(0).Farthest(branchCurveLine.GetEndPoint(0), branchCurveLine.GetEndPoint(1));
            branchCurve.SetBaseLine(Line.CreateBound(branchCurveJoint, bridgeJoint1));
            if (!isOneFootOnItsRun)
            {
                var bridgeJoint2 = mainCurveLine.GetJointWith(bridgeLine);
                var majorCurveJoint = commonPerpendicularLine.GetEndPoint(0).Farthest(mainCurveLine.GetEndPoint(0), mainCurveLine.GetEndPoint(1));
                mainCurve.SetBaseLine(Line.CreateBound(majorCurveJoint, bridgeJoint2));
            }

            // Main run to bridge first, then the branch run to the bridge.
            bridgeCurve.Connect(mainCurve, context.Options);
            branchCurve.Connect(bridgeCurve, context.Options);
        }

        /// <summary>
        /// Oval and rectangular profiles both use GeneralConnect, which offsets the main line and
        /// adds a tee branch, rather than running the bridge directly between the original lines.
        /// </summary>
        protected override void OvalMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        protected override void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        /// <summary>
        /// 特殊情况下，相同形状的管线可以不用搭桥而直接连接.
        /// </summary>
        private bool CanNonCoplanarConnect(MEPCurveConnectContext<T> context)
        {
            var commonPerpendicularLine = context.Line1.GetCommonPerpendicularLineWith(context.Line2);
            var joint1 = commonPerpendicularLine.GetJointWith(context.Line1);
            var joint2 = commonPerpendicularLine.GetJointWith(context.Line2);

            // Refuses only when both feet lie on their segments, unless both curves are round and
            // the angle is a right angle. Because && binds tighter than ||, the
            // round-and-right-angle test acts as one operand. For example, with one foot off its
            // segment the first two operands already give true.
            return !context.Line1.ContainsPoint(joint1, true, false) || !context.Line2.ContainsPoint(joint2, true, false) || context.Curve1.GetShape() == ConnectorProfileType.Round
                && context.Curve2.GetShape() == ConnectorProfileType.Round && context.Options.Angle.IsEqualTo(Math.PI / 2);
        }

        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.ArgumentsInconsistentException),
            ExceptionMessages.CurveLengthTooSmallForToleranceExceptionMessage,
            ExceptionTranslations.CurveLengthTooSmallExceptionTranslation)]
        private void GeneralConnect(MEPCurveConnectContext<T> context)
        {
            try
            {
                // Chooses the main run, the branch and the sizing curve exactly as the elliptical
                // path does.
                var commonPerpendicularLine = context.Line1.GetCommonPerpendicularLineWith(context.Line2);
                var joint1 = commonPerpendicularLine.GetJointWith(context.Line1);
                var joint2 = commonPerpendicularLine.GetJointWith(context.Line2);
                var isOneFootOnItsRun = context.Line1.ContainsPoint(joint1, true, false) ^ context.Line2.ContainsPoint(joint2, true, false);

                var mainCurve = isOneFootOnItsRun ? context.Line1.ContainsPoint(joint1, true, false) ? context.Curve1 : context.Curve2 : context.Curve2;
                var branchCurve = isOneFootOnItsRun ? context.Line1.ContainsPoint(joint1, true, false) ? context.Curve2 : context.Curve1 : context.Curve1;
                var thinnerCurve = isOneFootOnItsRun ? branchCurve : context.ThinnerCurve;

                var mainCurveLine = mainCurve.GetBaseCurve<Line>();
                var branchCurveLine = branchCurve.GetBaseCurve<Line>();

                // Sideways shift for the main line. With one foot on its segment the main run
                // stays whole and takes a tee, so one elbow width plus one tee width is used;
                // otherwise two elbow widths are used. For example, elbow 1.2 and tee 1.5 give 2.7
                // + DistinctDistance in the first case and 2.4 + DistinctDistance in the second.
                var fittingOffset =
                    (isOneFootOnItsRun
                        ? this.GetBoundingWidthOfRightElbow(thinnerCurve, context.Options) + this.GetBoundingWidthOfRightTee(mainCurve, thinnerCurve, context.Options)
                        : 2 * this.GetBoundingWidthOfRightElbow(thinnerCurve, context.Options)) + Constants.DistinctDistance;

                //主干管与竖直中线的交点
                var mainCurveJoint1 = mainCurveLine.GetJointWith(commonPerpendicularLine);
                //细管与竖直中线的交点
                var branchCurveJoint1 = branchCurveLine.GetJointWith(commonPerpendicularLine);
                //用以上交点和竖直中线的方向构造一个平面
                var joint1Plane = PlaneExtensions.Create(mainCurveJoint1, commonPerpendicularLine.Direction);

                //细管上离交点最远的端点
                var branchCurveJoint = branchCurveJoint1.Farthest(branchCurveLine.GetEndPoint(0), branchCurveLine.GetEndPoint(1));
                //主干管上离交点最远的端点
                var mainCurveJoint = mainCurveJoint1.Farthest(mainCurveLine.GetEndPoint(0), mainCurveLine.GetEndPoint(1));
                //将点投影到平面上
                var projectedBranchCurveJoint = joint1Plane.Project(branchCurveJoint);
                //延长一段距离后再投影，保证主干管与竖直中线的交点可以到达主干管端面
                var mainCurveOffsetDirection = (projectedBranchCurveJoint - mainCurveLine.Project(projectedBranchCurveJoint, false)).Normalize() * fittingOffset;
                // The offset vector points from the main line toward the projected branch endpoint
                // and has length fittingOffset. Translating both main endpoints by it gives a
                // parallel line shifted toward the branch.
                var mainCurveOffsetTransform = Transform.CreateTranslation(mainCurveOffsetDirection);
                var newMajorCurveLine = Line.CreateBound(
                    mainCurveOffsetTransform.OfPoint(mainCurveLine.GetEndPoint(0))
                    , mainCurveOffsetTransform.OfPoint(mainCurveLine.GetEndPoint(1)));

                //跨接管线方向（与其作为第二分支管连接的三通，在其后方还需要搭接到主干管上的缩径弯头，细管的方向同跨接管
                //因此在延长跨接管长度后，仍不需要重新计算细管长度
                var bridgeCurveLine = this.GetBridgeCurveLine(newMajorCurveLine, branchCurveLine, context.Options.Angle);

                // Both joints lie on the bridge: one where it meets the unmoved branch and one
                // where it meets the shifted main line. The perpendicular case uses both joints,
                // while the angled case uses only the one on the branch.
                var bridgeJointOnBranch = bridgeCurveLine.GetJointWith(branchCurveLine);
                var bridgeJointOnOffsetMain = bridgeCurveLine.GetJointWith(newMajorCurveLine);

                T teeBranch;
                // When branch and main directions are perpendicular, the tee branch drops from the
                // shifted main line onto the real main line at the foot of
                // bridgeJointOnOffsetMain, so it spans the shift between the two parallel lines.
                if (XYZExtensions.IsPerpendicularWith(branchCurveLine.Direction, mainCurveLine.Direction))
                {
                    //从跨接管与偏移主干管的交点到其在主干管上的投影点构造一条线
                    var newLine = Line.CreateBound(mainCurveLine.Project(bridgeJointOnOffsetMain, false), bridgeJointOnOffsetMain);
                    teeBranch = thinnerCurve.Copy().SetBaseLine(newLine);
                    branchCurve.SetBaseLine(Line.CreateBound(branchCurveJoint, bridgeJointOnBranch));
                    if (!isOneFootOnItsRun)
                    {
                        mainCurve.SetBaseLine(Line.CreateBound(mainCurveJoint, mainCurveLine.Project(bridgeJointOnOffsetMain, false)));
                    }
                }
                else
                {
                    // Otherwise the elbow vertex moves from the bridge joint toward the branch's
                    // kept endpoint by fittingOffset / sin(angle). That is the distance along a
                    // line at this angle needed to cover a sideways gap of fittingOffset; for
                    // example, fittingOffset 2 at angle π/6 gives 2 / 0.5 = 4.
                    var angle = newMajorCurveLine.Direction.AngleTo(branchCurveLine.Direction);
                    var vertexOfElbow = bridgeJointOnBranch + (branchCurveJoint - bridgeJointOnBranch).Normalize() * (fittingOffset / Math.Sin(angle));
                    // The tee branch leaves the vertex along the reversed offset, back toward the
                    // main line, with length fittingOffset. When the main run is trimmed, it ends
                    // at the vertex's projection on it.
                    var newLine = Line.CreateBound(vertexOfElbow, vertexOfElbow.Add(mainCurveOffsetDirection.Negate()));
                    teeBranch = thinnerCurve.Copy().SetBaseLine(newLine);
                    branchCurve.SetBaseLine(Line.CreateBound(branchCurveJoint, vertexOfElbow));
                    if (!isOneFootOnItsRun)
                    {
                        mainCurve.SetBaseLine(Line.CreateBound(mainCurveJoint, mainCurveLine.Project(vertexOfElbow, false)));
                    }
                }

                // As in the elliptical path, the new piece is joined to the main run first, and
                // the branch run is then joined to the new piece.
                teeBranch.Connect(mainCurve, context.Options);
                branchCurve.Connect(teeBranch, context.Options);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Measures an elbow for this curve by placing a temporary instance of the chosen elbow
        /// type at the origin, sizing both of its connectors to the curve and reading their
        /// positions. The finally block deletes the instance whether or not the measurement
        /// succeeds.
        /// </summary>
        [TaskDialogTranslationExceptionHandler(typeof(Exception), ExceptionMessages.FailToGetElbowExceptionMessage, ExceptionTranslations.FailToGetElbowExceptionTranslation)]
        private double GetBoundingWidthOfRightElbow(MEPCurve curve, MEPCurveConnectOptions options)
        {
            FamilyInstance elbow = null;
            try
            {
                var elbowSymbol = ConnectPartProvider.GetElbow(curve, curve, options);
                elbow = ActiveDocument.Create.NewFamilyInstance(XYZ.Zero, elbowSymbol, StructuralType.NonStructural);
                // The width and height assignments sit inside the Select lambda, so they run while
                // ToList enumerates, before the connector count is checked.
                var connectors = elbow.GetPhysicalConnectors()
                    .Select(
                        connector =>
                        {
                            connector.Width = curve.Width;
                            connector.Height = curve.Height;
                            return connector;
                        }).ToList();

                if (connectors.Count != 2)
                {
                    throw new Exception(ExceptionMessages.FailToGetElbowExceptionMessage);
                }

                // Half the distance between the connector origins, divided by the sine of half the
                // angle, plus half the curve width. Example: connector axes at right angles give
                // an angle of π/2; with origins √2 apart, (√2/2) / sin(π/4) = 1, and a width of
                // 0.5 adds 0.25, giving 1.25.
                var angle = Math.PI - connectors[0].CoordinateSystem.BasisZ.AngleTo(connectors[1].CoordinateSystem.BasisZ);
                return (connectors[0].CoordinateSystem.Origin.DistanceTo(connectors[1].CoordinateSystem.Origin) / 2)
                    / Math.Sin(angle / 2) + curve.Width / 2.0;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (elbow != null)
                {
                    ActiveDocument.Delete(elbow.Id);
                }
            }
        }

        /// <summary>
        /// Measures a tee whose three legs all come from the main curve. It places a temporary
        /// instance at the origin, sizes the run connectors to the main curve and the branch
        /// connector to the branch curve, then reads the branch geometry; finally removes the
        /// instance as the elbow method does.
        /// </summary>
        [TaskDialogTranslationExceptionHandler(typeof(Exception), ExceptionMessages.FailToGetTeeExceptionMessage, ExceptionTranslations.FailToGetTeeExceptionTranslation)]
        private double GetBoundingWidthOfRightTee(MEPCurve mainCurve, MEPCurve branchCurve, MEPCurveConnectOptions options)
        {
            FamilyInstance tee = null;
            try
            {
                var teeSymbol = ConnectPartProvider.GetTee(mainCurve, mainCurve, mainCurve, options);
                tee = ActiveDocument.Create.NewFamilyInstance(XYZ.Zero, teeSymbol, StructuralType.NonStructural);

                var connectors = tee.GetPhysicalConnectors().ToList();

                if (connectors.Count != 3)
                {
                    throw new Exception(ExceptionMessages.FailToGetTeeExceptionMessage);
                }

                // The run is the first connector pair whose Z axes are parallel, and the branch is
                // the connector whose origin matches neither run connector. If either is missing,
                // the method throws.
                var mainTeeConnectorPair = connectors.FirstPairOrDefault((connector1, connector2) =>
                    connector1.CoordinateSystem.BasisZ.IsParalleledWith(connector2.CoordinateSystem.BasisZ));
                var teeBranch = connectors.FirstOrDefault(connector =>
                    mainTeeConnectorPair != null
                    && !mainTeeConnectorPair.Item1.Origin.IsAlmostEqualTo(connector.Origin) && !mainTeeConnectorPair.Item2.Origin.IsAlmostEqualTo(connector.Origin));

                if (mainTeeConnectorPair == null || teeBranch == null)
                {
                    throw new Exception(ExceptionMessages.FailToGetTeeExceptionMessage);
                }

                // When the run axes point apart, Item2 becomes mainTeeConnector1 and Item1 becomes
                // mainTeeConnector2. When they point the same way, Item1 and Item2 keep that
                // order. Either way, mainTeeConnector2 is the run connector not chosen first.
                var mainTeeConnector1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.AngleTo(mainTeeConnectorPair.Item2.CoordinateSystem.BasisZ) < Math.PI / 2
                    ? mainTeeConnectorPair.Item1
                    : mainTeeConnectorPair.Item2;
                var mainTeeConnector2 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.IsAlmostEqualTo(mainTeeConnector1.CoordinateSystem.BasisZ)
                    ? mainTeeConnectorPair.Item2
                    : mainTeeConnectorPair.Item1;
                mainTeeConnector1.Width = mainCurve.Width;
                mainTeeConnector1.Height = mainCurve.Height;
                mainTeeConnector2.Width = mainCurve.Width;
                mainTeeConnector2.Height = mainCurve.Height;
                teeBranch.Width = branchCurve.Width;
                teeBranch.Height = branchCurve.Height;

                // Uses the same measure as the elbow, taken between the second run connector and
                // the branch connector, plus half the main curve's width.
                var angle = Math.PI - mainTeeConnector2.CoordinateSystem.BasisZ.AngleTo(teeBranch.CoordinateSystem.BasisZ);
                return (mainTeeConnector2.CoordinateSystem.Origin.DistanceTo(teeBranch.CoordinateSystem.Origin) / 2)
                    / Math.Sin(angle / 2) + mainCurve.Width / 2.0;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                if (tee != null)
                {
                    ActiveDocument.Delete(tee.Id);
                }
            }
        }

        /// <summary>
        /// Returns a bridge that starts on the major line and ends on the minor line. For a right
        /// bridge angle it is simply the common perpendicular, with Extend given the negative
        /// DistinctDistance at both ends.
        /// </summary>
        private Line GetBridgeCurveLine(Line majorCurveLine, Line minorCurveLine, double bridgeAngle)
        {
            var commonPerpendicularLine = majorCurveLine.GetCommonPerpendicularLineWith(minorCurveLine);

            if (bridgeAngle.IsEqualTo(Math.PI / 2))
            {
                return commonPerpendicularLine.Extend(LineExtendPosition.Both, -Constants.DistinctDistance);
            }

            // Directions are taken away from the perpendicular's feet: along the major line toward
            // its farther endpoint, and along the minor line from its nearer endpoint to its
            // farther one.
            var majorCurveJoint = commonPerpendicularLine.GetJointWith(majorCurveLine);

            var majorCurveDirection = majorCurveJoint.Farthest(majorCurveLine.GetEndPoint(0), majorCurveLine.GetEndPoint(1)) - majorCurveJoint;
            var minorCurveJoint = commonPerpendicularLine.GetJointWith(minorCurveLine);

            var minorCurveOrigin = minorCurveJoint.Nearest(minorCurveLine.GetEndPoint(0), minorCurveLine.GetEndPoint(1));
            var minorCurveDirection =
                minorCurveJoint.Farthest(minorCurveLine.GetEndPoint(0), minorCurveLine.GetEndPoint(1)) - minorCurveOrigin;

            var bridgeDirection = (minorCurveJoint - majorCurveJoint);
            // The major direction is flipped when its cross product with the bridge direction
            // points more than a right angle away from the minor direction. This fixes the sense
            // of the rotation below relative to the minor run.
            if (majorCurveDirection.CrossProduct(bridgeDirection).AngleTo(minorCurveDirection) > Math.PI / 2)
            {
                majorCurveDirection = majorCurveDirection.Negate();
            }

            // Rotating the common perpendicular about the major line by π/2 − bridgeAngle tilts it
            // while keeping it square to the major line; for example, bridgeAngle π/3 gives a tilt
            // of π/6.
            var rotateTransform = Transform.CreateRotationAtPoint(
                majorCurveDirection,
                Math.PI / 2 - bridgeAngle,
                majorCurveJoint);

            var vectorOnMinorCurve = rotateTransform.OfVector(bridgeDirection);
            // The plane through the major foot, holding the major direction and the tilted vector,
            // meets the minor line at the bridge's far end. Projecting that point onto the major
            // line gives the near end, so the bridge runs along the tilted vector.
            var bridgeLineProjectPlaneNormal = majorCurveDirection.CrossProduct(vectorOnMinorCurve);
            var bridgeLineProjectPlane = PlaneExtensions.Create(
                majorCurveJoint,
                bridgeLineProjectPlaneNormal);

            var bridgeLineStartPoint = bridgeLineProjectPlane.Intersect(minorCurveLine);

            return Line.CreateBound(majorCurveLine.Project(bridgeLineStartPoint, false), bridgeLineStartPoint);
        }

        #endregion
    }
}
