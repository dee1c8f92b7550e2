/*
 * Specializes the non-coplanar MEP curve connector for Revit flex ducts, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.FlexDucts
{
    internal class NonCoplanarFlexDuctConnector : Base.NonCoplanarMEPCurveConnector<Autodesk.Revit.DB.Mechanical.FlexDuct>
    {
    }
}
