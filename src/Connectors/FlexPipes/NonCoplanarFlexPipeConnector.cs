/*
 * Specializes the non-coplanar MEP curve connector for Revit flex pipes, adding no members.
 */
namespace Braletor.Galrovio.Revit.Connectors.FlexPipes
{
    internal class NonCoplanarFlexPipeConnector : Base.NonCoplanarMEPCurveConnector<Autodesk.Revit.DB.Plumbing.FlexPipe>
    {
    }
}
