/*
 * Binds the generic transition connector base to Conduit curves, adding no members.
 */
using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.Conduits
{
    internal class ConduitTransitionConnector : MEPCurveTransitionConnector<Conduit>
    {
    }
}
