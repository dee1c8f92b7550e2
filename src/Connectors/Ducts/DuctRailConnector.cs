/*
 * Specializes the generic MEP curve rail connector for Revit ducts, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.Ducts
{
    internal class DuctRailConnector : Base.MEPCurveRailConnector<Autodesk.Revit.DB.Mechanical.Duct>
    {
    }
}
