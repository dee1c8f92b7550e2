/*
 * Attaches a tee family instance to three pipe segments that meet at a joint. The pipes are split
 * into a parallel main pair and a branch, and the tee's piping connectors are split into a
 * parallel main pair and an extra outlet. The tee is rotated about the joint, first so its outlet
 * faces the branch and then so a main connector faces the first main pipe. Each pipe connector is
 * then joined to a matching tee connector, and every tee connector is sized to the largest pipe
 * radius. Any missing input or failed pairing makes it return before anything is changed.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;

using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Braletor.Galrovio.Tools.Extensions;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.Pipes
{
    internal class PipeTeeConnector : MEPCurveTeeConnector<Pipe>
    {
        protected override void TeeConnect(MEPCurveConnectContext<Pipe> context, Pipe brokenCurve1, Pipe brokenCurve2, Pipe brokenCurve3, FamilyInstance teeInstance)
        {
            // Null arguments end the call quietly instead of throwing.
            if (context == null || brokenCurve1 == null || brokenCurve2 == null || brokenCurve3 == null || teeInstance == null)
            {
                return;
            }

            var pipes = new[] { brokenCurve1, brokenCurve2, brokenCurve3 };
            // The first two pipes whose base lines are parallel form the main run; a pipe whose
            // base curve is not a Line compares as not parallel.
            var mainPipePair = pipes.FirstPairOrDefault((pipe1, pipe2) => pipe1.GetBaseCurve<Line>()
                                                                               ?.Direction.IsParalleledWith(pipe2.GetBaseCurve<Line>()
                                                                                                               .Direction)
                                            ?? false);
            // The branch is the remaining pipe, identified by element Id rather than by reference.
            var branchPipe = pipes.FirstOrDefault(pipe => mainPipePair!= null
                                                          && pipe.Id!= mainPipePair.Item1.Id
                                                          && pipe.Id!= mainPipePair.Item2.Id);
            if (mainPipePair == null || branchPipe == null)
            {
                return;
            }

            // The connectors nearest the joint are the open ends that the tee receives.
            var mainPipeConnector1 = mainPipePair.Item1.GetConnectorNearestToPoint(context.Joint);
            var mainPipeConnector2 = mainPipePair.Item2.GetConnectorNearestToPoint(context.Joint);
            var branchPipeConnector = branchPipe.GetConnectorNearestToPoint(context.Joint);
            // Only piping-domain connectors are considered; the main pair is the first two whose Z
            // axes are parallel, and the extra connector is any one whose origin differs from
            // both.
            var teeConnectors = teeInstance.GetPhysicalConnectors(connector => connector.Domain == Domain.DomainPiping)
                                         .ToList();
            var mainTeeConnectorPair = teeConnectors.FirstPairOrDefault((connector1, connector2) => connector1.CoordinateSystem.BasisZ
                                                                                                               .IsParalleledWith(connector2.CoordinateSystem
                                                                                                                                          .BasisZ));
            var extraTeeConnector = teeConnectors.FirstOrDefault(connector => mainTeeConnectorPair != null &&
                                                                               !mainTeeConnectorPair.Item1
                                                                                   .Origin.IsAlmostEqualTo(connector.Origin) &&
                                                                               !mainTeeConnectorPair.Item2
                                                                                   .Origin.IsAlmostEqualTo(connector.Origin));
            if (mainTeeConnectorPair == null || extraTeeConnector == null)
            {
                return;
            }

            // The outlet must point opposite the branch connector so the two face each other; the
            // angle is measured against the negated branch axis, and the cross product gives the
            // rotation axis.
            var angleOfExtraTeeConnectorToBranchPipeConnector = extraTeeConnector.CoordinateSystem.BasisZ
                                                                                 .AngleTo(-branchPipeConnector.CoordinateSystem
                                                                                                              .BasisZ);
            var extraTeeConnectorToBranchPipeConnectorCrossProduct = extraTeeConnector.CoordinateSystem.BasisZ
                                                                                       .CrossProduct(branchPipeConnector
                                                                                                    .CoordinateSystem
                                                                                                    .BasisZ);
            if (Math.Abs(angleOfExtraTeeConnectorToBranchPipeConnector) > Constants.Tolerance)
            {
                // A zero cross product with a nonzero angle means the outlet points the same way
                // as the branch connector, about a half turn off, so the main connector's axis is
                // used as the rotation axis instead.
                if (extraTeeConnectorToBranchPipeConnectorCrossProduct.IsAlmostEqualTo(XYZ.Zero))
                {
                    extraTeeConnectorToBranchPipeConnectorCrossProduct = mainTeeConnectorPair.Item1.CoordinateSystem
                       .BasisZ;
                }

                // Rotates about an unbound line through the joint, so the tee stays centered on
                // it.
                ElementTransformUtils.RotateElement(brokenCurve1.Document
                                                  , teeInstance.Id
                                                  , Line.CreateUnbound(context.Joint,
                                                                       extraTeeConnectorToBranchPipeConnectorCrossProduct)
                                                  , -angleOfExtraTeeConnectorToBranchPipeConnector);
            }

            var angleOfMainTeeConnectorToMainPipeConnector1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ
                                                                                   .AngleTo(-mainPipeConnector1
                                                                                               .CoordinateSystem
                                                                                               .BasisZ);
            var mainTeeConnectorToMainPipeConnector1CrossProduct = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ
                                                                                       .CrossProduct(mainPipeConnector1
                                                                                                    .CoordinateSystem
                                                                                                    .BasisZ);
            // Here a zero cross product is skipped rather than replaced; a main connector that
            // points the same way as the pipe connector is handled by the swap below.
            if (Math.Abs(angleOfMainTeeConnectorToMainPipeConnector1) > Constants.Tolerance &&
                !mainTeeConnectorToMainPipeConnector1CrossProduct.IsAlmostEqualTo(XYZ.Zero))
            {
                ElementTransformUtils.RotateElement(brokenCurve1.Document
                                                  , teeInstance.Id
                                                  , Line.CreateUnbound(context.Joint,
                                                                       mainTeeConnectorToMainPipeConnector1CrossProduct)
                                                  , -angleOfMainTeeConnectorToMainPipeConnector1);
            }

            // Facing connectors have opposite Z axes, so a tee connector whose axis equals the
            // pipe connector's axis points the wrong way and the other main connector is used; for
            // example, pipe Z (1,0,0) and Item1 Z (1,0,0) pair the pipe with Item2.
            var shouldAlignConnectors1 = mainTeeConnectorPair.Item1.CoordinateSystem.BasisZ
                                                             .IsAlmostEqualTo(mainPipeConnector1
                                                                                  .CoordinateSystem.BasisZ);
            var mainTeeConnector1 = shouldAlignConnectors1 ? mainTeeConnectorPair.Item2 : mainTeeConnectorPair.Item1;
            var shouldAlignConnectors2 = mainTeeConnectorPair.Item2.CoordinateSystem.BasisZ
                                                             .IsAlmostEqualTo(mainPipeConnector2
                                                                                  .CoordinateSystem.BasisZ);
            var mainTeeConnector2 = shouldAlignConnectors2 ? mainTeeConnectorPair.Item1 : mainTeeConnectorPair.Item2;

            // Every tee connector takes the largest pipe radius; for example, radii 0.1, 0.1 and
            // 0.05 set all three to 0.1.
            var maxRadius = new[] { mainPipeConnector1.Radius, mainPipeConnector2.Radius, branchPipeConnector.Radius }
               .Max();

            mainPipeConnector1.ConnectTo(mainTeeConnector1);
            mainTeeConnector1.Radius = maxRadius;

            mainPipeConnector2.ConnectTo(mainTeeConnector2);
            mainTeeConnector2.Radius = maxRadius;

            branchPipeConnector.ConnectTo(extraTeeConnector);
            extraTeeConnector.Radius = maxRadius;
        }
    }
}
