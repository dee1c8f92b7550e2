/*
 * Joins two coplanar curves whose base lines meet only when extended, turning the corner at the
 * joint. All three shape handlers go through one dispatcher that classifies the angle between the
 * curves. Acute angles get a new bridging curve copied from the thinner curve. Right and obtuse
 * angles ask Revit for an elbow fitting after checking that the part provider offers one. The
 * acute, obtuse and right handlers are virtual, so a curve type can replace any of them.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using System;

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// 机电曲线弯头连接器。
    /// </summary>
    /// <typeparam name="T">连接器管线类型</typeparam>
    internal abstract class MEPCurveElbowConnector<T> : CoplanarMEPCurveConnector<T>
        where T : MEPCurve
    {
        #region Methods

        /// <summary>
        /// 是否可以弯头连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        /// <returns>如果可以弯头连接，返回true,否则返回false</returns>
        private static bool CanElbowConnect(MEPCurveConnectContext<T> context)
        {
            if (context.Joint == null)
            {
                return false;
            }

            // The joint must lie on neither base line, so the lines meet only beyond their ends; a
            // joint that lies on a line is left to other connectors.
            return !context.IsJointOnLine1 && !context.IsJointOnLine2;
        }

        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            return base.CanConnect(context) && CanElbowConnect(context);
        }

        /// <summary>
        /// 锐角弯头连接。
        /// </summary>
        /// <param name="context">连接上下文</param>
        protected virtual void AcuteElbowConnect(MEPCurveConnectContext<T> context)
        {
            var projectPoint = context.Line2.Project(context.NearEndToJoint1, false);
            var isProjectPointInsideLine = context.Line2.ContainsPoint(projectPoint, true, true);
            // vector1 starts as a step of DistinctDistance against DirectionFromJoint2.
            var vector1 = -context.DirectionFromJoint2 * Constants.DistinctDistance;
            vector1 = isProjectPointInsideLine ? context.NearEndToJoint2 - projectPoint + vector1 : XYZ.Zero + vector1;
            var vector2 = (projectPoint - context.NearEndToJoint1).Normalize();
            var line = Line.CreateBound(context.NearEndToJoint1 + vector2 * Constants.DistinctDistance - context.DirectionFromJoint1 * vector1.GetLength() / Math.Cos(context.Angle), projectPoint - vector2 * Constants.DistinctDistance + vector1);
            // Copies the thinner curve and moves the copy onto the new line; the copy is then
            // joined to each original curve with the context options.
            var curve = context.ThinnerCurve.Copy().SetBaseLine(line);
            curve.Connect(context.Curve1, context.Options);
            curve.Connect(context.Curve2, context.Options);
        }

        /// <summary>
        /// 椭圆机电曲线连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        protected override void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            GeneralConnect(context);
        }

        /// <summary>
        /// 钝角弯头连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        protected virtual void ObtuseElbowConnect(MEPCurveConnectContext<T> context)
        {
            BuiltInElbowConnect(context);
        }

        /// <summary>
        /// 长圆机电连接。
        /// </summary>
        /// <param name="context">连接上下文</param>
        protected override void OvalMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            GeneralConnect(context);
        }

        /// <summary>
        /// 矩形机电曲线连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        protected override void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            GeneralConnect(context);
        }

        /// <summary>
        /// 直角弯头连接。
        /// </summary>
        /// <param name="context">连接上下文</param>
        protected virtual void RightElbowConnect(MEPCurveConnectContext<T> context)
        {
            // Right angles use the same built-in elbow path as obtuse ones.
            BuiltInElbowConnect(context);
        }

        /// <summary>
        /// Revit内置的弯头连接逻辑。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        [TaskDialogTranslationExceptionHandler(typeof(Autodesk.Revit.Exceptions.InvalidOperationException), ExceptionMessages.AngleTooSmallOrTooLargeForFittingToCreateExceptionMessage, ExceptionTranslations.ElbowFittingFailedExceptionTranslation)]
        [TaskDialogTranslationExceptionHandler(typeof(ArgumentsInconsistentException), ExceptionMessages.CurveLengthTooSmallForToleranceExceptionMessage, ExceptionTranslations.CurveLengthTooSmallExceptionTranslation)]
        [TaskDialogTranslationExceptionHandler(typeof(System.InvalidOperationException), "No elbow loaded to create the connection", ExceptionTranslations.DefaultElbowNotSetExceptionTranslation)]
        private void BuiltInElbowConnect(MEPCurveConnectContext<T> context)
        {
            try
            {
                // The provider result only gates creation and is not passed to NewElbowFitting; a
                // null result stops the operation before the document changes.
                if (ConnectPartProvider.GetElbow(context.Curve1, context.Curve2, context.Options) == null)
                {
                    throw new System.InvalidOperationException("No elbow loaded to create the connection");
                }

                // Uses each curve's connector nearest the joint, which are the ends facing the
                // corner.
                ActiveDocument.Create.NewElbowFitting(context.Curve1.GetConnectorNearestToPoint(context.Joint), context.Curve2.GetConnectorNearestToPoint(context.Joint));
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 通用的连接操作。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        private void GeneralConnect(MEPCurveConnectContext<T> context)
        {
            // Repeats the joint test from CanConnect, so a direct call to a shape handler does
            // nothing for lines that cross.
            if (context.IsJointOnLine1 || context.IsJointOnLine2)
            {
                return;
            }

            // Angle is in radians. A value more than Tolerance above 0 and more than Tolerance
            // below π/2 is acute; for example, 0.8 rad comes here.
            if (context.Angle - 0 > Constants.Tolerance && Math.PI / 2 - context.Angle > Constants.Tolerance)
            {
                AcuteElbowConnect(context);
            }
            else if ((Math.PI - context.Angle) > Constants.Tolerance && (context.Angle - Math.PI / 2) > Constants.Tolerance)
            {
                // Angles more than Tolerance above π/2 and below π, for example 2.0 rad, are
                // obtuse.
                ObtuseElbowConnect(context);
            }
            else
            {
                // Everything else lands here: values within Tolerance of π/2, and also values near
                // 0, near π or outside that range, since neither test above passes for them.
                RightElbowConnect(context);
            }
        }

        #endregion
    }
}
