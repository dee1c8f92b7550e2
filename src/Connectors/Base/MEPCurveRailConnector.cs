/*
 * Joins two parallel, non-colinear MEP curves with a slanted connecting segment. CanRailConnect
 * first accepts only pairs lying in a horizontal or vertical plane whose extents do not overlap
 * along Line1. GeneralConnect then copies the thinner curve and moves it onto the end of Line2
 * nearest Line1's start. It rotates the copy by Options.Angle toward Line1 and trims the copy and
 * Curve1 to their joint. Finally it connects the copy to both curves, so Curve2 keeps its geometry
 * while Curve1 is shortened.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB;
using System;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
namespace Braletor.Galrovio.Revit.Connectors.Base
{
    internal abstract class MEPCurveRailConnector<T> : ParalleledMEPCurveConnector<T> where T : MEPCurve
    {
        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            // Colinear pairs are refused here, so a rail is only attempted between offset parallel
            // lines.
            return base.CanConnect(context) && !context.Line1.IsColinearWith(context.Line2) && this.CanRailConnect(context);
        }

        protected override void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        protected override void OvalMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        protected override void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            this.GeneralConnect(context);
        }

        private bool CanRailConnect(MEPCurveConnectContext<T> context)
        {
            XYZ start1 = context.Line1.GetEndPoint(0);
            XYZ end1 = context.Line1.GetEndPoint(1);
            XYZ start2 = context.Line2.GetEndPoint(0);
            XYZ end2 = context.Line2.GetEndPoint(1);
            XYZ toStart2 = start2 - start1;
            XYZ toEnd2 = end2 - start1;
            XYZ normal = toStart2.CrossProduct(toEnd2);
            // The normal of the plane through start1 and Line2 must be vertical (a horizontal
            // plane) or horizontal (a vertical plane), within Constants.Tolerance; any tilted
            // plane is rejected.
            bool unsupportedPlane = !normal.IsParalleledWith(XYZ.BasisZ) && !normal.IsPerpendicularWith(XYZ.BasisZ, Constants.Tolerance);
            bool result;
            if (unsupportedPlane)
            {
                result = false;
            }
            else
            {
                // Example: Line1 (0,0,0)-(10,0,0) and Line2 (15,3,0)-(25,3,0) give farPoint1
                // (0,0,0) and farPoint2 (25,3,0), projected to (25,0,0): distance 25 minus total
                // length 20 leaves a gap of 5, so the rail fits. With Line2 at (6,3,0)-(16,3,0)
                // the result is 16-20 = -4, so the lines overlap.
                XYZ farPoint1 = start2.Farthest(start1, end1);
                XYZ farPoint2 = start1.Farthest(start2, end2);
                XYZ projected = context.Line1.Project(farPoint2, false);
                double distance = farPoint1.DistanceTo(projected);
                double totalLength = context.Line1.Length + context.Line2.Length;
                // DistinctDistance lets lines that just touch end to end still count as
                // non-overlapping.
                bool longEnough = distance - totalLength >= -Constants.DistinctDistance;
                if (longEnough)
                {
                    result = true;
                }
                else
                {
                    // An overlapping pair is rejected outright when Line1 is vertical or has zero
                    // slope; only sloped lines get the extra allowance below.
                    bool flat = context.Line1.Direction.IsParalleledWith(XYZ.BasisZ) || start1.SlopeTo(end1).IsEqualTo(0.0);
                    if (flat)
                    {
                        result = false;
                    }
                    else
                    {
                        double slope = Math.Abs(start1.SlopeTo(end1));
                        // The allowance is the perpendicular offset between the lines times
                        // Line1's absolute slope, so a steeper or wider-spaced pair tolerates more
                        // overlap.
                        double allowance = farPoint2.DistanceTo(projected) * slope;
                        result = (distance - totalLength >= -Constants.DistinctDistance - allowance);
                    }
                }
            }
            return result;
        }

        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.InvalidOperationException), ExceptionMessages.AngleTooSmallOrTooLargeForFittingToCreateExceptionMessage, ExceptionTranslations.ElbowFittingFailedExceptionTranslation)]
        [TaskDialogTranslationExceptionHandler(typeof(ArgumentsInconsistentException), ExceptionMessages.CurveLengthTooSmallForToleranceExceptionMessage, ExceptionTranslations.CurveLengthTooSmallExceptionTranslation)]
        private void GeneralConnect(MEPCurveConnectContext<T> context)
        {
            try
            {
                XYZ start1 = context.Line1.GetEndPoint(0);
                XYZ start2 = context.Line2.GetEndPoint(0);
                XYZ end2 = context.Line2.GetEndPoint(1);
                // The end of Line2 closer to Line1's start becomes the fixed point where the
                // connecting segment begins.
                XYZ nearestPoint = start1.Nearest(start2, end2);
                T copy = context.ThinnerCurve.Copy(false);
                Line line = copy.GetBaseCurve<Line>();
                XYZ anchor;
                // If that point lies on the copy's line, its far end is moved there; otherwise its
                // near end is. Either way, the copy then reaches away from nearestPoint.
                if (line.ContainsPoint(nearestPoint, true, true))
                {
                    anchor = nearestPoint.Farthest(line.GetEndPoint(0), line.GetEndPoint(1));
                }
                else
                {
                    anchor = nearestPoint.Nearest(line.GetEndPoint(0), line.GetEndPoint(1));
                }
                XYZ offset = nearestPoint - anchor;
                ElementTransformUtils.MoveElement(copy.Document, copy.Id, offset);
                // The base curve is read again because the move changed the copy's location.
                line = copy.GetBaseCurve<Line>();
                XYZ toFarEnd = nearestPoint.Farthest(line.GetEndPoint(0), line.GetEndPoint(1)) - nearestPoint;
                XYZ toLine1 = context.Line1.Project(nearestPoint, false) - nearestPoint;
                // The axis is normal to the plane spanned by the copy's direction and the
                // perpendicular toward Line1, so the rotation swings the copy toward Line1 by
                // Options.Angle.
                Line axis = Line.CreateUnbound(nearestPoint, toFarEnd.CrossProduct(toLine1));
                ElementTransformUtils.RotateElement(copy.Document, copy.Id, axis, context.Options.Angle);
                XYZ joint = copy.GetJoint(context.Curve1);
                // Both the copy and Curve1 are cut to the shared joint. Curve1 keeps the end
                // farther from nearestPoint, so the elbows can be placed at matching ends.
                copy.SetBaseLine(Line.CreateBound(nearestPoint, joint), false);
                context.Curve1.SetBaseLine(Line.CreateBound(nearestPoint.Farthest(context.Line1.GetEndPoint(0), context.Line1.GetEndPoint(1)), joint), false);
                // The copy is connected to Curve1 first and then to Curve2. The attributes turn a
                // failed elbow or a too-short curve into translated dialog messages.
                copy.Connect(context.Curve1, context.Options, false);
                copy.Connect(context.Curve2, context.Options, false);
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
