/*
 * Builds tee-style connections between two coplanar MEP curves whose joint lies on exactly one of
 * their lines. That curve is the main run, and the other is the branch. GeneralConnect chooses a
 * path by angle. A non-perpendicular branch gets a short copied segment dropped perpendicular onto
 * the main run. A perpendicular branch breaks the main run at the joint and places a tee family
 * there. A family with only two connectors is swapped for a takeoff fitting; otherwise TeeConnect,
 * which subclasses supply, wires the tee to the two halves and the branch.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Enums;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
namespace Braletor.Galrovio.Revit.Connectors.Base
{
    internal abstract class MEPCurveTeeConnector<T> : CoplanarMEPCurveConnector<T> where T : MEPCurve
    {
        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            return base.CanConnect(context) && CanTeeConnect(context);
        }

        private static bool CanTeeConnect(MEPCurveConnectContext<T> context)
        {
            // XOR excludes a joint lying on both lines, where no main run can be chosen, and a
            // joint lying on neither line.
            return context.Joint != null && (context.IsJointOnLine1 ^ context.IsJointOnLine2);
        }

        protected override void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        protected virtual void NonPerpendicularTeeConnect(MEPCurveConnectContext<T> context)
        {
            T mainCurve = context.IsJointOnLine1 ? context.Curve1 : context.Curve2;
            T branchCurve = context.IsJointOnLine1 ? context.Curve2 : context.Curve1;
            Line line = context.IsJointOnLine1 ? context.Line1 : context.Line2;
            // The branch end nearest the joint is nudged DistinctDistance toward it so the new
            // segment starts just inside the branch.
            XYZ branchEnd = (context.IsJointOnLine1 ? context.Line2 : context.Line1).GetEndPointNearestToPoint(context.Joint);
            branchEnd += (context.Joint - branchEnd).Normalize() * Constants.DistinctDistance;
            // Example: a main line along X and a branch end at (7,2,0) project to about (7,0,0).
            // The connecting piece therefore runs perpendicular to the main line rather than along
            // the branch direction.
            XYZ projectedPoint = line.Project(branchEnd).XYZPoint;
            // Shrinking the segment by DistinctDistance at both ends keeps it from coinciding
            // exactly with the curves it will be connected to.
            Line geom = Line.CreateBound(branchEnd, projectedPoint).Extend(LineExtendPosition.Both, -Constants.DistinctDistance);
            T connectingCurve = branchCurve.Copy(false).SetBaseLine(geom, false);
            connectingCurve.Connect(mainCurve, context.Options, false);
            connectingCurve.Connect(branchCurve, context.Options, false);
        }

        protected override void OvalMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        [TaskDialogTranslationExceptionHandler(typeof(InvalidOperationException), "Default tee not set to create the connection", ExceptionTranslations.DefaultTeeNotSetExceptionTranslation)]
        protected virtual void PerpendicularTeeConnect(MEPCurveConnectContext<T> context)
        {
            try
            {
                T mainCurve = context.IsJointOnLine1 ? context.Curve1 : context.Curve2;
                T branchCurve = context.IsJointOnLine1 ? context.Curve2 : context.Curve1;
                // Breaking at the joint leaves Original and Created as the two halves of the main
                // run, and both are passed to the tee lookup.
                BrokenMEPCurves<T> brokenMEPCurves = mainCurve.BreakAt(context.Joint, new BreakMEPCurveOptions(), false);
                FamilySymbol tee = ConnectPartProvider.GetTee(brokenMEPCurves.Original, brokenMEPCurves.Created, branchCurve, context.Options);
                // A missing tee symbol is raised as InvalidOperationException, which the attribute
                // maps to a translated dialog message.
                if (tee == null)
                {
                    throw new InvalidOperationException("Default tee not set to create the connection");
                }
                Level level = brokenMEPCurves.Original.ReferenceLevel;
                FamilyInstance fi = this.ActiveDocument.Create.NewFamilyInstance(context.Joint, tee, level, StructuralType.NonStructural);
                // The elevation parameter is set only when the broken curve has a reference level;
                // it is measured from that level's project elevation.
                if (level != null)
                {
                    Parameter parameter = fi.get_Parameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM);
                    parameter?.Set(context.Joint.Z - level.ProjectElevation);
                }
                IEnumerable<Connector> connectors = fi.GetConnectors();
                bool isTakeoff;
                if (connectors == null)
                {
                    isTakeoff = false;
                }
                else
                {
                    // A family with exactly two connectors cannot serve as a three-way tee and is
                    // handled as a takeoff instead; a null connector set takes the tee path.
                    isTakeoff = (connectors.Count() == 2);
                }
                if (isTakeoff)
                {
                    // For a takeoff, the placed instance is removed and the two halves are
                    // reconnected with default options. The host is whichever half still resolves
                    // in its document.
                    fi.Document?.Delete(fi.Id);
                    brokenMEPCurves.Original.Connect(brokenMEPCurves.Created, new MEPCurveConnectOptions(), false);
                    MEPCurve hostCurve = (brokenMEPCurves.Original.Document.GetElement(brokenMEPCurves.Original.Id) as MEPCurve) ?? (brokenMEPCurves.Created.Document.GetElement(brokenMEPCurves.Created.Id) as MEPCurve);
                    Connector connectorNearestToPoint = branchCurve.GetConnectorNearestToPoint(context.Joint);
                    this.ActiveDocument.Create.NewTakeoffFitting(connectorNearestToPoint, hostCurve);
                }
                else
                {
                    // Subclasses receive both main halves, the branch and the placed instance to
                    // make the actual connections.
                    this.TeeConnect(context, brokenMEPCurves.Original, brokenMEPCurves.Created, branchCurve, fi);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected abstract void TeeConnect(MEPCurveConnectContext<T> context, T brokenCurve1, T brokenCurve2, T brokenCurve3, FamilyInstance teeInstance);

        protected override void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        private void GeneralConnect(MEPCurveConnectContext<T> context)
        {
            if (context.IsJointOnLine1 ^ context.IsJointOnLine2)
            {
                // Perpendicularity is checked within Constants.Tolerance; any other angle takes
                // the segment route, with no fitting placed at the joint.
                if (!context.Line1.Direction.IsPerpendicularWith(context.Line2.Direction, Constants.Tolerance))
                {
                    this.NonPerpendicularTeeConnect(context);
                }
                else
                {
                    this.PerpendicularTeeConnect(context);
                }
            }
        }
    }
}
