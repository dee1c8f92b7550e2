/*
 * Specializes the generic MEP curve cross connector for Revit ducts, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.Ducts
{
    internal class DuctCrossConnector : Base.MEPCurveCrossConnector<Autodesk.Revit.DB.Mechanical.Duct>
    {
    }
}
