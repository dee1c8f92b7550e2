/*
 * Specializes the generic MEP curve elbow connector for Revit ducts, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.Ducts
{
    internal class DuctElbowConnector : Base.MEPCurveElbowConnector<Autodesk.Revit.DB.Mechanical.Duct>
    {
    }
}
