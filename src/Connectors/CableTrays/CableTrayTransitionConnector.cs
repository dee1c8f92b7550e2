using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.CableTrays
{
    /// <summary>
    /// 桥架变径连接器。
    /// </summary>
    internal class CableTrayTransitionConnector : MEPCurveTransitionConnector<CableTray>
    {
    }
}
