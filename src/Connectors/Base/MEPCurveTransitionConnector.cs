/*
 * Handles two colinear MEP curves. If their width or height differs by more than
 * Constants.Tolerance, a transition fitting is placed between their facing ends. Otherwise Curve2
 * is deleted and Curve1 is stretched to cover both, keeping whatever was attached at the outer
 * ends.
 */
using System;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Enums;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    internal abstract class MEPCurveTransitionConnector<T> : ParalleledMEPCurveConnector<T> where T : MEPCurve
    {
        public sealed override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            // Sealed, so every subclass accepts only colinear pairs.
            return base.CanConnect(context) && context.Line1.IsColinearWith(context.Line2);
        }

        protected override void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        protected virtual void Merge(MEPCurveConnectContext<T> context)
        {
            XYZ start1 = context.Line1.GetEndPoint(0);
            XYZ end1 = context.Line1.GetEndPoint(1);
            XYZ start2 = context.Line2.GetEndPoint(0);
            XYZ end2 = context.Line2.GetEndPoint(1);
            // Example: Curve1 at x 0 to 10 and Curve2 at x 12 to 20 along X give farPoint1 (0,0,0)
            // and farPoint2 (20,0,0), and Curve1 becomes the line from 0 to 20.
            XYZ farPoint1 = start2.Farthest(start1, end1);
            XYZ farPoint2 = start1.Farthest(start2, end2);
            Connector connectorNearestToPoint = context.Curve1.GetConnectorNearestToPoint(farPoint1);
            Connector connectorNearestToPoint2 = context.Curve2.GetConnectorNearestToPoint(farPoint2);
            // The outer connections are recorded and detached before Curve2 is deleted, so they
            // can be restored on the merged curve.
            Connector coupledConnector = connectorNearestToPoint.GetCoupledConnector();
            Connector coupledConnector2 = connectorNearestToPoint2.GetCoupledConnector();
            coupledConnector?.DisconnectFrom(connectorNearestToPoint);
            coupledConnector2?.DisconnectFrom(connectorNearestToPoint2);
            Line line = Line.CreateBound(farPoint1, farPoint2);
            context.Curve1.Document.Delete(context.Curve2.Id);
            context.Curve1.SetBaseLine(line, false);
            // Reconnection looks up Curve1's connectors again after SetBaseLine, because its ends
            // have moved to farPoint1 and farPoint2.
            coupledConnector?.ConnectTo(context.Curve1.GetConnectorNearestToPoint(farPoint1));
            coupledConnector2?.ConnectTo(context.Curve1.GetConnectorNearestToPoint(farPoint2));
        }

        protected override void OvalMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        protected override void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        [TaskDialogTranslationExceptionHandler(typeof(InvalidOperationException), "Default transition not set to create the connection", ExceptionTranslations.DefaultTransitionNotSetExceptionTranslation)]
        protected virtual void TransitionConnect(MEPCurveConnectContext<T> context)
        {
            XYZ start1 = context.Line1.GetEndPoint(0);
            XYZ end1 = context.Line1.GetEndPoint(1);
            XYZ start2 = context.Line2.GetEndPoint(0);
            XYZ end2 = context.Line2.GetEndPoint(1);
            // Each near point is the end of one line closer to the other line's start; the
            // connectors nearest these points are the ones the transition joins.
            XYZ nearPoint1 = start2.Nearest(start1, end1);
            XYZ nearPoint2 = start1.Nearest(start2, end2);
            try
            {
                // The transition family is only checked here; a missing one is raised as
                // InvalidOperationException and shown through the attribute's translated message.
                if (ConnectPartProvider.GetTransition(context.Curve1, context.Curve2, context.Options) == null)
                {
                    throw new InvalidOperationException("Default transition not set to create the connection");
                }
                this.ActiveDocument.Create.NewTransitionFitting(context.Curve1.GetConnectorNearestToPoint(nearPoint1), context.Curve2.GetConnectorNearestToPoint(nearPoint2));
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void GeneralConnect(MEPCurveConnectContext<T> context)
        {
            // Width and height are compared separately, so a difference in either one beyond
            // Constants.Tolerance needs a transition rather than a merge.
            bool sizeDiffers = Math.Abs(context.Curve1.GetWidth() - context.Curve2.GetWidth()) > Constants.Tolerance || Math.Abs(context.Curve1.GetHeight() - context.Curve2.GetHeight()) > Constants.Tolerance;
            if (sizeDiffers)
            {
                this.TransitionConnect(context);
            }
            else
            {
                this.Merge(context);
            }
        }
    }
}
