/*
 * Fits a cable tray tee family instance to the three tray pieces that meet at the joint. The two
 * trays with parallel base lines form the main run, and the remaining tray is the branch. The
 * tee's cable tray connectors are split the same way, by pairing those with parallel Z axes. The
 * tee is rotated about the joint so its branch faces the branch tray and its main connectors face
 * the main run. Each tray connector is then joined to its matching tee connector, and the tee
 * connector takes the tray's size.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.Connectors.Base;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Tools.Extensions;
using System;
using System.Linq;

namespace Braletor.Galrovio.Revit.Connectors.CableTrays
{
    /// <summary>
    /// 桥架Tee连接器。
    /// </summary>
    internal class CableTrayTeeConnector : MEPCurveTeeConnector<CableTray>
    {
        protected override void TeeConnect(MEPCurveConnectContext<CableTray> context, CableTray brokenCurve1, CableTray brokenCurve2, CableTray brokenCurve3, FamilyInstance teeInstance)
        {
            // Any missing input makes the method return without changing the model.
            if (context == null || brokenCurve1 == null || brokenCurve2 == null || brokenCurve3 == null || teeInstance == null)
            {
                return;
            }

            var cableTrays = new[] { brokenCurve1, brokenCurve2, brokenCurve3 };
            // Tests pairs of the three trays; the first pair with parallel base directions becomes
            // the main run, and a pair is rejected when its first tray has no Line base curve.
            var mainCableTrayPair = cableTrays.FirstPairOrDefault((cableTray1, cableTray2) =>
            {
                var cableTray1Curve = cableTray1.GetBaseCurve<Line>();
                if (cableTray1Curve == null)
                {
                    return false;
                }

                var cableTray2Curve = cableTray2.GetBaseCurve<Line>();
                return cableTray1Curve.Direction.IsParalleledWith(cableTray2Curve.Direction);
            });
            if (mainCableTrayPair == null)
            {
                return;
            }

            // The branch is the tray whose Id matches neither main tray.
            var branchCableTray = cableTrays.FirstOrDefault(cableTray => (mainCableTrayPair.Item1.Id != cableTray.Id) && (mainCableTrayPair.Item2.Id != cableTray.Id));
            if (mainCableTrayPair == null || branchCableTray == null)
            {
                return;
            }

            var mainConnector1 = mainCableTrayPair.Item1.GetConnectorNearestToPoint(context.Joint);
            var mainConnector2 = mainCableTrayPair.Item2.GetConnectorNearestToPoint(context.Joint);
            var branchConnector = branchCableTray.GetConnectorNearestToPoint(context.Joint);
            // Only connectors in the cable tray and conduit domain count.
            var teeConnectors = teeInstance.GetPhysicalConnectors(connector => connector.Domain == Domain.DomainCableTrayConduit).ToList();
            // The tee's main connectors face opposite ways along the run, so their Z axes are
            // parallel.
            var mainTeeConnectorPair = teeConnectors.FirstPairOrDefault((connector1, connector2) => connector1.CoordinateSystem.BasisZ.IsParalleledWith(connector2.CoordinateSystem.BasisZ));
            if (mainTeeConnectorPair == null)
            {
                return;
            }

            // The branch tee connector is the one whose origin differs from both main connector
            // origins.
            var branchTeeConnector = teeConnectors.FirstOrDefault(connector => (!mainTeeConnectorPair.Item1.Origin.IsAlmostEqualTo(connector.Origin)) && (!mainTeeConnectorPair.Item2.Origin.IsAlmostEqualTo(connector.Origin)));
            if (mainTeeConnectorPair == null || branchTeeConnector == null)
            {
                return;
            }

            // Mated connectors face each other, so the angle is measured to the reversed tray
            // axis; zero means the branch already lines up.
            var branchAngle = branchTeeConnector.CoordinateSystem.BasisZ.AngleTo(-branchConnector.CoordinateSystem.BasisZ);
            var rotateAxis = branchTeeConnector.CoordinateSystem.BasisZ.CrossProduct(branchConnector.CoordinateSystem.BasisZ);
            if (Math.Abs(branchAngle) > Constants.Tolerance)
            {
                // If the two Z axes are collinear, their cross product is zero and cannot serve as
                // an axis, so the first main connector's axis is used instead.
                if (rotateAxis.IsAlmostEqualTo(XYZ.Zero))
                {
                    rotateAxis = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ;
                }

                // Rotating about an unbounded line through the joint keeps the joint fixed while
                // the tee turns.
                ElementTransformUtils.RotateElement(brokenCurve1.Document, teeInstance.Id, Line.CreateUnbound(context.Joint, rotateAxis), -branchAngle);
            }

            // A second turn about the joint brings the first main tee connector against the first
            // main tray; it is skipped when the cross product is zero.
            var mainAngle = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.AngleTo(-mainConnector1.CoordinateSystem.BasisZ);
            var mainRotateAxis = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.CrossProduct(mainConnector1.CoordinateSystem.BasisZ);
            if (Math.Abs(mainAngle) > Constants.Tolerance && !mainRotateAxis.IsAlmostEqualTo(XYZ.Zero))
            {
                ElementTransformUtils.RotateElement(brokenCurve1.Document, teeInstance.Id, Line.CreateUnbound(context.Joint, mainRotateAxis), -mainAngle);
            }

            // A tee connector whose Z axis equals the tray connector's points the same way and
            // cannot face it, so the other connector of the pair is chosen. For example, if Item1
            // points like mainConnector1, Item2 is used.
            var mainTeeConnector1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.IsAlmostEqualTo(mainConnector1.CoordinateSystem.BasisZ) ? mainTeeConnectorPair.Item2 : mainTeeConnectorPair.Item1;
            var mainTeeConnector2 = mainTeeConnectorPair.Item2.CoordinateSystem.BasisZ.IsAlmostEqualTo(mainConnector2.CoordinateSystem.BasisZ) ? mainTeeConnectorPair.Item1 : mainTeeConnectorPair.Item2;
            // The tray end is joined first, and then its size is copied onto the tee connector.
            mainConnector1.ConnectTo(mainTeeConnector1);
            

            if (mainTeeConnector1.Shape == ConnectorProfileType.Round)
            {
                mainTeeConnector1.Radius = mainConnector1.Radius;
            }
            else if (branchTeeConnector.CoordinateSystem.BasisZ.IsParalleledWith(XYZ.BasisZ))
            {
                // When the tee's branch points along global Z, the main connector takes the tray's
                // height as width and its width as height.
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

            // The branch connector copies width and height directly, with no swap.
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
