/*
 * Binds the generic cross connector base to CableTray curves, adding no members.
 */
using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.CableTrays
{
    internal class CableTrayCrossConnector : MEPCurveCrossConnector<CableTray>
    {
    }
}
