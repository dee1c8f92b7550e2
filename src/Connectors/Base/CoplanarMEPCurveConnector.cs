/*
 * Adds a coplanarity test to the linear connector's check; the elbow and cross connectors build on
 * this to add their joint tests.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Interfaces;

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// 共面机电曲线连接器。
    /// </summary>
    /// <typeparam name="T">连接器管线类型</typeparam>
    internal abstract class CoplanarMEPCurveConnector<T> : LinearMEPCurveConnector<T>
        where T : MEPCurve
    {
        #region Methods

        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            // The base check runs first, so IsCoplanarWith is never reached with a null line.
            return base.CanConnect(context) && context.Line1.IsCoplanarWith(context.Line2);
        }

        #endregion
    }
}
