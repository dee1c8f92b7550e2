/*
 * Routes a connection request for curves of type T to the handler that matches their
 * cross-section. The non-generic CanConnect and Connect accept the untyped context. They pass it
 * on only when it is the typed context for T; otherwise they return false or do nothing. Connect
 * then compares both end profiles and calls the round, rectangular or oval handler that a subclass
 * supplies. The part provider is fetched from the container on first use and cached for later
 * calls.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Interfaces;

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// 机电曲线连接器。
    /// </summary>
    /// <typeparam name="T">连接器管线类型</typeparam>
    internal abstract class MEPCurveConnector<T> : RevitContextObject, IMEPCurveConnector
        where T : MEPCurve
    {
        #region Fields

        private IMEPCurveConnectPartProvider _connectPartProvider;

        #endregion

        #region Properties

        /// <summary>
        /// 机电连接件提供程序
        /// </summary>
        protected IMEPCurveConnectPartProvider ConnectPartProvider
        {
            get
            {
                // Resolved once per instance through the container. If the container returns null,
                // the lookup runs again on the next access, because ?? sees null again.
                return _connectPartProvider ?? (_connectPartProvider = Container.GetService<IMEPCurveConnectPartProvider>());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// 判断指定管线之间指定需求是否可以连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        /// <returns>如果可以连接，返回true,否则返回false</returns>
        public abstract bool CanConnect(MEPCurveConnectContext<T> context);

        /// <summary>
        /// 椭圆机电曲线连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        protected abstract void EllipseMEPCurveConnect(MEPCurveConnectContext<T> context);

        /// <summary>
        /// 长圆机电曲线连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        protected abstract void OvalMEPCurveConnect(MEPCurveConnectContext<T> context);

        /// <summary>
        /// 矩形机电曲线连接。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        protected abstract void RectangularMEPCurveConnect(MEPCurveConnectContext<T> context);

        /// <summary>
        /// 判断指定管线之间指定需求是否可以连接。
        /// </summary>
        /// <param name="context">连接上下文</param>
        /// <returns>如果可以连接，返回true,否则返回false</returns>
        public bool CanConnect(MEPCurveConnectContext context)
        {
            // This lets one connector sit behind the non-generic interface: a context typed for a
            // different curve class is rejected here.
            if (context is MEPCurveConnectContext<T> connectContext)
            {
                return CanConnect(connectContext);
            }

            return false;
        }

        /// <summary>
        /// 连接管线。
        /// </summary>
        /// <param name="context">管线连接上下文</param>
        public void Connect(MEPCurveConnectContext context)
        {
            // A context for another curve type is ignored without error, so only CanConnect
            // reports whether a call will do anything.
            if (context is MEPCurveConnectContext<T> connectContext)
            {
                Connect(connectContext);
            }
        }

        public void Connect(MEPCurveConnectContext<T> context)
        {
            // Both ends must share one profile. Mixed shapes, such as one round and one
            // rectangular end, match no branch, and nothing is created.
            if (context.Shape1 == ConnectorProfileType.Round && context.Shape2 == ConnectorProfileType.Round)
            {
                // Round profiles are handled by the ellipse handler.
                EllipseMEPCurveConnect(context);
            }
            else if (context.Shape1 == ConnectorProfileType.Rectangular && context.Shape2 == ConnectorProfileType.Rectangular)
            {
                RectangularMEPCurveConnect(context);
            }
            else if (context.Shape1 == ConnectorProfileType.Oval && context.Shape2 == ConnectorProfileType.Oval)
            {
                OvalMEPCurveConnect(context);
            }
        }

        #endregion
    }
}
