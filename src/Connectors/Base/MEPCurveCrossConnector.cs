/*
 * Joins two coplanar curves that cross at right angles with a four-way fitting. A pair qualifies
 * when the joint exists, lies on both base lines and the two directions are perpendicular. For
 * each profile, the connector splits both curves at the joint, which gives four curves meeting
 * there, and passes them to an overridable hook. By default each hook checks that the part
 * provider offers a cross and then asks Revit to create one from each curve's connector nearest
 * the joint.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Exceptions;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;
using System;

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// 机电曲线垂直相交连接器。
    /// </summary>
    /// <typeparam name="T">连接器管线类型</typeparam>
    internal abstract class MEPCurveCrossConnector<T> : CoplanarMEPCurveConnector<T>
        where T : MEPCurve
    {
        #region Methods

        /// <summary>
        /// 管线之间是否可以垂直相交式连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        /// <returns>如果可以，返回true,否则返回false</returns>
        private static bool CanCrossConnect(MEPCurveConnectContext<T> context)
        {
            if (context.Joint == null)
            {
                return false;
            }

            // A joint on both lines means the curves actually pass through each other rather than
            // only meeting when extended, which is the case the elbow connector handles.
            return context.IsJointOnLine1 && context.IsJointOnLine2 && context.Line1.Direction.IsPerpendicularWith(context.Line2.Direction);
        }

        /// <summary>
        /// Sealed, so subclasses cannot loosen the perpendicular-crossing rule while still reusing
        /// the four-curve handlers.
        /// </summary>
        public sealed override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            return base.CanConnect(context) && CanCrossConnect(context);
        }

        /// <summary>
        /// 椭圆机电曲线连接。
        /// </summary>
        /// <param name="context">连接器上下文</param>
        protected override void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            // 椭圆机电曲线四通连接。
            var breakOptions = new BreakMEPCurveOptions();
            // Each break keeps one piece in the original element and creates another. After both
            // breaks, four curve ends touch the joint, passed on in the order original and created
            // of curve 1, then of curve 2.
            var brokenCurve1 = context.Curve1.BreakAt(context.Joint, breakOptions);
            var brokenCurve2 = context.Curve2.BreakAt(context.Joint, breakOptions);
            EllipsePerpendicularCrossConnect(brokenCurve1.Original, brokenCurve1.Created, brokenCurve2.Original, brokenCurve2.Created, context);
        }

        /// <summary>
        /// Overridable per curve type; the base version uses the built-in cross fitting.
        /// </summary>
        protected virtual void EllipsePerpendicularCrossConnect(T curve1, T curve2, T curve3, T curve4, MEPCurveConnectContext<T> context)
        {
            BuiltInCrossConnect(curve1, curve2, curve3, curve4, context);
        }

        /// <summary>
        /// 长圆机电工程曲线连接器。
        /// </summary>
        /// <param name="context">连接器上下文</param>
        protected override void OvalMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            // 长圆机电曲线四通连接。
            var breakOptions = new BreakMEPCurveOptions();
            var brokenCurve1 = context.Curve1.BreakAt(context.Joint, breakOptions);
            var brokenCurve2 = context.Curve2.BreakAt(context.Joint, breakOptions);
            OvalPerpendicularCrossConnect(brokenCurve1.Original, brokenCurve1.Created, brokenCurve2.Original, brokenCurve2.Created, context);
        }

        protected virtual void OvalPerpendicularCrossConnect(T curve1, T curve2, T curve3, T curve4, MEPCurveConnectContext<T> context)
        {
            BuiltInCrossConnect(curve1, curve2, curve3, curve4, context);
        }

        /// <summary>
        /// 矩形机电工程曲线连接器。
        /// </summary>
        /// <param name="context">连接器上下文</param>
        protected override void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context)
        {
            // 矩形机电曲线四通连接。
            var breakOptions = new BreakMEPCurveOptions();
            var brokenCurve1 = context.Curve1.BreakAt(context.Joint, breakOptions);
            var brokenCurve2 = context.Curve2.BreakAt(context.Joint, breakOptions);
            RectangularPerpendicularCrossConnect(brokenCurve1.Original, brokenCurve1.Created, brokenCurve2.Original,
                brokenCurve2.Created, context);
        }

        protected virtual void RectangularPerpendicularCrossConnect(T curve1, T curve2, T curve3, T curve4, MEPCurveConnectContext<T> context)
        {
            BuiltInCrossConnect(curve1, curve2, curve3, curve4, context);
        }

        /// <summary>
        /// The attribute names the same exception type and message that are thrown below, paired
        /// with a translation entry.
        /// </summary>
        [TaskDialogTranslationExceptionHandler(typeof(InvalidOperationException), "No cross loaded to create the connection", ExceptionTranslations.DefaultCrossNotSetExceptionTranslation)]
        private void BuiltInCrossConnect(T curve1, T curve2, T curve3, T curve4, MEPCurveConnectContext<T> context)
        {
            try
            {
                // The provider lookup only gates creation. Its result is not passed to
                // NewCrossFitting, so a null result stops the operation before the document
                // changes.
                if (ConnectPartProvider.GetCross(curve1, curve2, curve3, curve4, context.Options) == null)
                {
                    throw new InvalidOperationException("No cross loaded to create the connection");
                }

                // Each curve contributes the connector nearest the joint, which is the end made by
                // the break.
                ActiveDocument.Create.NewCrossFitting(curve1.GetConnectorNearestToPoint(context.Joint), curve2.GetConnectorNearestToPoint(context.Joint), curve3.GetConnectorNearestToPoint(context.Joint), curve4.GetConnectorNearestToPoint(context.Joint));
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
