/*
 * Supplies the first gate in the CanConnect chain: a pair qualifies only when the context holds
 * both Line1 and Line2, so derived checks can use them freely.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;

namespace Braletor.Galrovio.Revit.Connectors.Base
{
    /// <summary>
    /// 线性机电曲线连接器。
    /// </summary>
    /// <typeparam name="T">连接器管线类型</typeparam>
    internal abstract class LinearMEPCurveConnector<T> : MEPCurveConnector<T>
        where T : MEPCurve
    {
        #region Methods

        public override bool CanConnect(MEPCurveConnectContext<T> context)
        {
            return (context.Line1 != null) && (context.Line2 != null);
        }

        #endregion
    }
}
