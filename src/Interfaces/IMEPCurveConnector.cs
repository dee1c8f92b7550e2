/*
 * Declares the check-then-connect contract that a connector offers for a given context.
 */
using Braletor.Galrovio.Revit.Connectors;

namespace Braletor.Galrovio.Revit.Interfaces
{
    internal interface IMEPCurveConnector
    {
        bool CanConnect(MEPCurveConnectContext context);

        void Connect(MEPCurveConnectContext context);
    }
}
