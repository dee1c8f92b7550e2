/*
 * Specializes the generic MEP curve cross connector for Revit pipes, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.Pipes
{
    internal class PipeCrossConnector : Base.MEPCurveCrossConnector<Autodesk.Revit.DB.Plumbing.Pipe>
    {
    }
}
