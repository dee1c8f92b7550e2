using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.CableTrays
{
    /// <summary>
    /// 桥架非共面连接器。
    /// </summary>
    internal class NonCoplanarCableTrayConnector : NonCoplanarMEPCurveConnector<CableTray>
    {
    }
}
