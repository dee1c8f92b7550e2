/*
 * Binds the generic non-coplanar connector base to Duct curves, adding no members.
 */
using Autodesk.Revit.DB.Mechanical;
using Braletor.Galrovio.Revit.Connectors.Base;

namespace Braletor.Galrovio.Revit.Connectors.Ducts
{
    internal class NonCoplanarDuctConnector : NonCoplanarMEPCurveConnector<Duct>
    {
    }
}
