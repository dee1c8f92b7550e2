using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.Connectors.Base;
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
            // If any input is missing, the tee is left as placed and nothing is connected.
            if (context == null || brokenCurve1 == null || brokenCurve2 == null || brokenCurve3 == null || teeInstance == null)
            {
                return;
            }

            // The main run is the first two trays whose base lines are parallel; the remaining
            // tray becomes the branch.
            var cableTrays = new[] { brokenCurve1, brokenCurve2, brokenCurve3 };
            var mainCableTrayPair = cableTrays.FirstPairOrDefault((cableTray1, cableTray2) =>
            {
                var cableTray1Curve = cableTray1.GetBaseCurve<Line>();
                // A tray whose base curve is not a line can never be part of the main run.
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

            var nonAlignCableTray = cableTrays.FirstOrDefault(cableTray => (mainCableTrayPair.Item1.Id != cableTray.Id) && (mainCableTrayPair.Item2.Id != cableTray.Id));
            if (mainCableTrayPair == null || nonAlignCableTray == null)
            {
                return;
            }

            var nonAlignConnector1 = mainCableTrayPair.Item1.GetConnectorNearestToPoint(context.Joint);
            var nonAlignConnector2 = mainCableTrayPair.Item2.GetConnectorNearestToPoint(context.Joint);
            var crossConnector = nonAlignCableTray.GetConnectorNearestToPoint(context.Joint);
            // Only connectors in the cable tray and conduit domain are considered, so connectors
            // of other domains on the family are ignored.
            var teeConnectors = teeInstance.GetPhysicalConnectors(connector => connector.Domain == Domain.DomainCableTrayConduit).ToList();
            // The tee's main pair is the two connectors with parallel axes, mirroring how the main
            // trays were chosen.
            var mainTeeConnectorPair = teeConnectors.FirstPairOrDefault((connector1, connector2) => connector1.CoordinateSystem.BasisZ.IsParalleledWith(connector2.CoordinateSystem.BasisZ));
            if (mainTeeConnectorPair == null)
            {
                return;
            }

            // The branch connector is the one whose origin matches neither main connector.
            var crossTeeConnector = teeConnectors.FirstOrDefault(connector => (!mainTeeConnectorPair.Item1.Origin.IsAlmostEqualTo(connector.Origin)) && (!mainTeeConnectorPair.Item2.Origin.IsAlmostEqualTo(connector.Origin)));
            if (mainTeeConnectorPair == null || crossTeeConnector == null)
            {
                return;
            }

            // The first rotation turns the tee so its branch connector faces against the branch
            // tray's connector. The angle is measured to the reversed axis, so connectors that
            // already face each other give zero.
            var rotateAngle1 = crossTeeConnector.CoordinateSystem.BasisZ.AngleTo(-crossConnector.CoordinateSystem.BasisZ);
            var rotateDirect1 = crossTeeConnector.CoordinateSystem.BasisZ.CrossProduct(crossConnector.CoordinateSystem.BasisZ);
            if (Math.Abs(rotateAngle1) > 1e-06)
            {
                // When the two axes are parallel, for example at a half turn, the cross product is
                // zero. The main run axis is then used as the rotation axis, and it stays
                // perpendicular to the branch.
                if (rotateDirect1.IsAlmostEqualTo(XYZ.Zero))
                {
                    rotateDirect1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ;
                }

                ElementTransformUtils.RotateElement(brokenCurve1.Document, teeInstance.Id, Line.CreateUnbound(context.Joint, rotateDirect1), -rotateAngle1);
            }

            // The second rotation aligns the main run with the first main tray. It is skipped when
            // the rotation axis is zero, because a zero vector cannot define a rotation line.
            var rotateAngle2 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.AngleTo(-nonAlignConnector1.CoordinateSystem.BasisZ);
            var rotateDirect2 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.CrossProduct(nonAlignConnector1.CoordinateSystem.BasisZ);
            if (Math.Abs(rotateAngle2) > 1e-06 && !rotateDirect2.IsAlmostEqualTo(XYZ.Zero))
            {
                ElementTransformUtils.RotateElement(brokenCurve1.Document, teeInstance.Id, Line.CreateUnbound(context.Joint, rotateDirect2), -rotateAngle2);
            }

            // A tee connector whose axis equals the tray connector's axis points the same way, so
            // the opposite main connector is the one that faces that tray.
            var nonAlignTeeConnector1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ.IsAlmostEqualTo(nonAlignConnector1.CoordinateSystem.BasisZ) ? mainTeeConnectorPair.Item2 : mainTeeConnectorPair.Item1;
            var nonAlignTeeConnector2 = mainTeeConnectorPair.Item2.CoordinateSystem.BasisZ.IsAlmostEqualTo(nonAlignConnector2.CoordinateSystem.BasisZ) ? mainTeeConnectorPair.Item1 : mainTeeConnectorPair.Item2;
            nonAlignConnector1.ConnectTo(nonAlignTeeConnector1);
            

            if (nonAlignTeeConnector1.Shape == ConnectorProfileType.Round)
            {
                nonAlignTeeConnector1.Radius = nonAlignConnector1.Radius;
            }
            else if (crossTeeConnector.CoordinateSystem.BasisZ.IsParalleledWith(XYZ.BasisZ))
            {
                // When the branch axis is vertical, the tee's width and height run opposite to the
                // tray's, so the two values are swapped.
                nonAlignTeeConnector1.Width = nonAlignConnector1.Height;
                nonAlignTeeConnector1.Height = nonAlignConnector1.Width;
            }
            else
            {
                nonAlignTeeConnector1.Width = nonAlignConnector1.Width;
                nonAlignTeeConnector1.Height = nonAlignConnector1.Height;
            }

            nonAlignConnector2.ConnectTo(nonAlignTeeConnector2);
            if (nonAlignTeeConnector2.Shape == ConnectorProfileType.Round)
            {
                nonAlignTeeConnector2.Radius = nonAlignConnector2.Radius;
            }
            else if (crossTeeConnector.CoordinateSystem.BasisZ.IsParalleledWith(XYZ.BasisZ))
            {
                nonAlignTeeConnector2.Width = nonAlignConnector2.Height;
                nonAlignTeeConnector2.Height = nonAlignConnector2.Width;
            }
            else
            {
                nonAlignTeeConnector2.Width = nonAlignConnector2.Width;
                nonAlignTeeConnector2.Height = nonAlignConnector2.Height;
            }

            // The branch connector takes the tray's width and height directly, with no swap.
            crossConnector.ConnectTo(crossTeeConnector);
            if (crossTeeConnector.Shape == ConnectorProfileType.Round)
            {
                crossTeeConnector.Radius = crossConnector.Radius;
            }
            else
            {
                crossTeeConnector.Width = crossConnector.Width;
                crossTeeConnector.Height = crossConnector.Height;
            }
        }
    }
}
