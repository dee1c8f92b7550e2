/*
 * Specializes the generic MEP curve rail connector for Revit pipes, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.Pipes
{
    internal class PipeRailConnector : Base.MEPCurveRailConnector<Autodesk.Revit.DB.Plumbing.Pipe>
    {
    }
}
