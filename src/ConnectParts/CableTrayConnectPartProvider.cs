/*
 * Specializes the generic MEP curve connect-part provider for cable trays. Every document lookup
 * it overrides, for a cross, elbow, multi-shape transition, tap, tee, transition or union, returns
 * null whatever curves and options it receives.
 */
using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.ConnectParts.Base;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.ConnectParts
{
    /// <summary>
    /// The class declares no constructor or fields, so it has the implicit public parameterless
    /// constructor and keeps no state between calls.
    /// </summary>
    internal class CableTrayConnectPartProvider : GenericMEPCurveConnectPartProvider<CableTray>
    {
        /// <summary>
        /// How a null symbol from these lookups is handled is left to the generic base class that
        /// calls them.
        /// </summary>
        protected override Autodesk.Revit.DB.FamilySymbol GetCrossFromDocument(CableTray curve1, CableTray curve2, CableTray curve3, CableTray curve4,
            MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetElbowFromDocument(CableTray curve1, CableTray curve2, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetMultiShapeTransitionFromDocument(CableTray curve1, CableTray curve2, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetTapFromDocument(CableTray curve, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetTeeFromDocument(CableTray curve1, CableTray curve2, CableTray curve3, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetTransitionFromDocument(CableTray curve1, CableTray curve2, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetUnionFromDocument(CableTray curve1, CableTray curve2, CableTray curve3, MEPCurveConnectOptions options)
        {
            return null;
        }
    }
}
