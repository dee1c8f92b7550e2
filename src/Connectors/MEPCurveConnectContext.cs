/*
 * Bundles the two curves to join and the connect options into one object that is passed to both
 * CanConnect and Connect; its values are set once and never changed.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Connectors
{
    /// <summary>
    /// 机电专业连接上下文
    /// </summary>
    internal class MEPCurveConnectContext
    {
        public MEPCurveConnectContext(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options)
        {
            Curve1 = curve1;
            Curve2 = curve2;
            Options = options;
        }

        internal MEPCurve Curve1 { get; }

        internal MEPCurve Curve2 { get; }

        internal MEPCurveConnectOptions Options { get; }
    }
}
