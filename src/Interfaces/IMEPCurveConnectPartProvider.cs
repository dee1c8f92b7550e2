/*
 * Declares how fitting types are looked up when joining MEP curves. The Get methods take the
 * curves meeting at one fitting plus the connect options and return the family symbol to place,
 * covering elbows, tees, crosses, transitions, taps and unions. IsValid checks the options against
 * any number of curves.
 */
using Autodesk.Revit.DB;

using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Interfaces
{
    internal interface IMEPCurveConnectPartProvider
    {
        FamilySymbol GetCross(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurve curve4, MEPCurveConnectOptions options);

        FamilySymbol GetElbow(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options);

        FamilySymbol GetMultiShapeTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options);

        FamilySymbol GetTap(MEPCurve curve, MEPCurveConnectOptions options);

        FamilySymbol GetTee(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options);

        FamilySymbol GetTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options);

        FamilySymbol GetUnion(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options);

        bool IsValid(MEPCurveConnectOptions options, params MEPCurve[] curves);
    }
}
