/*
 * Specializes the non-coplanar MEP curve connector for Revit pipes, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.Pipes
{
    internal class NonCoplanarPipeConnector : Base.NonCoplanarMEPCurveConnector<Autodesk.Revit.DB.Plumbing.Pipe>
    {
    }
}
