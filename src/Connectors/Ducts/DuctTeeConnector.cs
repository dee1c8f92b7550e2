/*
 * Places a tee family instance at the joint of three duct segments and connects all three. Ducts
 * whose base lines are parallel become the main run, and the remaining duct is the branch. The
 * tee's HVAC connectors are split into a parallel main pair and a branch with a distinct origin.
 * Two rotations about the joint follow: first aiming the tee branch at the branch duct, then
 * aligning the main axis. Each duct end is then joined to the tee connector that faces it, and the
 * tee connector is resized to match. Any null argument or failed match exits before the model is
 * touched.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Braletor.Galrovio.Revit.Connectors.Base;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Tools.Extensions;

namespace Braletor.Galrovio.Revit.Connectors.Ducts
{
    internal class DuctTeeConnector : MEPCurveTeeConnector<Duct>
    {
        protected override void TeeConnect(MEPCurveConnectContext<Duct> context, Duct brokenCurve1, Duct brokenCurve2, Duct brokenCurve3, FamilyInstance teeInstance)
        {
            if (context == null || brokenCurve1 == null || brokenCurve2 == null || brokenCurve3 == null || teeInstance == null)
            {
                return;
            }

            var curves = new[] { brokenCurve1, brokenCurve2, brokenCurve3 };
            // If the first duct's base curve is not a Line, ?. gives null and the comparison with
            // true fails.
            var mainDuctPair = curves.FirstPairOrDefault((duct1, duct2) => duct1.GetBaseCurve<Line>()?.Direction.IsParalleledWith(duct2.GetBaseCurve<Line>().Direction) == true);
            // Chosen by Id exclusion; null when no parallel pair exists.
            var branchDuct = curves.FirstOrDefault(duct =>
                    mainDuctPair != null && mainDuctPair.Item1.Id != duct.Id && mainDuctPair.Item2.Id != duct.Id);

            if (mainDuctPair == null || branchDuct == null)
            {
                return;
            }

            // The end nearest the joint is the one the tee must meet, so only that connector is
            // taken per duct.
            var mainConnector1 = mainDuctPair.Item1.GetConnectorNearestToPoint(context.Joint);

            var mainConnector2 = mainDuctPair.Item2.GetConnectorNearestToPoint(context.Joint);
            var branchConnector = branchDuct.GetConnectorNearestToPoint(context.Joint);

            // Only HVAC-domain connectors are matched, so connectors of other domains on the tee
            // play no role.
            var connectors = teeInstance.GetPhysicalConnectors(connector => connector.Domain == Domain.DomainHvac).ToList();
            var mainTeeConnectorPair = connectors.FirstPairOrDefault((connector1, connector2) => connector1.CoordinateSystem.BasisZ.IsParalleledWith(connector2.CoordinateSystem.BasisZ));
            var branchTeeConnector = connectors.FirstOrDefault(connector =>
                    mainTeeConnectorPair != null && !mainTeeConnectorPair.Item1.Origin.IsAlmostEqualTo(connector.Origin) && !mainTeeConnectorPair.Item2.Origin.IsAlmostEqualTo(connector.Origin));
            if (mainTeeConnectorPair == null || branchTeeConnector == null)
            {
                return;
            }

            // 旋转三通，使其支管方向与支管一致
            var branchAngle = branchTeeConnector.CoordinateSystem.BasisZ.AngleTo(-branchConnector.CoordinateSystem.BasisZ);
            // The branch target is the reversed duct direction because mated connectors face each
            // other. Example: tee Z (1,0,0) and duct Z (0,1,0) give angle π/2 and axis (0,0,1); a
            // -π/2 turn brings the tee branch to (0,-1,0).
            var rotateAxis = branchTeeConnector.CoordinateSystem.BasisZ.CrossProduct(branchConnector.CoordinateSystem.BasisZ);

            if (Math.Abs(branchAngle) > Constants.Tolerance)
            {
                // With a nonzero angle, a zero axis means the two Z axes coincide (angle π), so
                // the tee is flipped about its main axis instead.
                if (rotateAxis.IsAlmostEqualTo(XYZ.Zero))
                {
                    rotateAxis = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ;
                }

                ElementTransformUtils.RotateElement(brokenCurve1.Document, teeInstance.Id, Line.CreateUnbound(context.Joint, rotateAxis), -branchAngle);
            }

            // 旋转使其基准线与主管一致
            var mainAngle = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.AngleTo(-mainConnector1.CoordinateSystem.BasisZ);
            // A zero axis is not rotated about, because the main pair is parallel and one member
            // can face the duct end either way.
            var mainRotateAxis = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.CrossProduct(mainConnector1.CoordinateSystem.BasisZ);
            if (Math.Abs(mainAngle) > Constants.Tolerance && !mainRotateAxis.IsAlmostEqualTo(XYZ.Zero))
            {
                ElementTransformUtils.RotateElement(brokenCurve1.Document, teeInstance.Id, Line.CreateUnbound(context.Joint, mainRotateAxis), -mainAngle);
            }

            // A tee connector matching the duct end's direction points away from it, so its
            // partner is used; the second end is matched separately.
            var mainTeeConnector1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.IsAlmostEqualTo(mainConnector1.CoordinateSystem.BasisZ)
                ? mainTeeConnectorPair.Item2
                : mainTeeConnectorPair.Item1;

            var mainTeeConnector2 = mainTeeConnectorPair.Item2.CoordinateSystem.BasisZ.IsAlmostEqualTo(mainConnector2.CoordinateSystem.BasisZ)
                ? mainTeeConnectorPair.Item1
                : mainTeeConnectorPair.Item2;

            mainConnector1.ConnectTo(mainTeeConnector1);
            // Round ends copy the radius; rectangular main ends take width and height swapped when
            // the tee branch is parallel to global Z, otherwise copied as is.
            if (mainTeeConnector1.Shape == ConnectorProfileType.Round)
            {
                mainTeeConnector1.Radius = mainConnector1.Radius;
            }
            else if (branchTeeConnector.CoordinateSystem.BasisZ.IsParalleledWith(XYZ.BasisZ))
            {
                mainTeeConnector1.Width = mainConnector1.Height;
                mainTeeConnector1.Height = mainConnector1.Width;
            }
            else
            {
                mainTeeConnector1.Width = mainConnector1.Width;
                mainTeeConnector1.Height = mainConnector1.Height;
            }

            mainConnector2.ConnectTo(mainTeeConnector2);
            if (mainTeeConnector2.Shape == ConnectorProfileType.Round)
            {
                mainTeeConnector2.Radius = mainConnector2.Radius;
            }
            else if (branchTeeConnector.CoordinateSystem.BasisZ.IsParalleledWith(XYZ.BasisZ))
            {
                mainTeeConnector2.Width = mainConnector2.Height;
                mainTeeConnector2.Height = mainConnector2.Width;
            }
            else
            {
                mainTeeConnector2.Width = mainConnector2.Width;
                mainTeeConnector2.Height = mainConnector2.Height;
            }

            // Branch sizing never swaps width and height.
            branchConnector.ConnectTo(branchTeeConnector);
            if (branchTeeConnector.Shape == ConnectorProfileType.Round)
            {
                branchTeeConnector.Radius = branchConnector.Radius;
            }
            else
            {
                branchTeeConnector.Width = branchConnector.Width;
                branchTeeConnector.Height = branchConnector.Height;
            }
        }
    }
}
