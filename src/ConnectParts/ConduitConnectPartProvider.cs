/*
 * Specializes the generic MEP curve connect-part provider for conduits. Each overridden document
 * lookup for a fitting family symbol (cross, elbow, multi-shape transition, tap, tee, transition,
 * union) returns null regardless of the conduits or options passed in.
 */
using Autodesk.Revit.DB.Electrical;
using Braletor.Galrovio.Revit.ConnectParts.Base;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.ConnectParts
{
    /// <summary>
    /// No fields or constructor are declared, so instances carry no state and can be created
    /// through the implicit public parameterless constructor.
    /// </summary>
    internal class ConduitConnectPartProvider : GenericMEPCurveConnectPartProvider<Conduit>
    {
        protected override Autodesk.Revit.DB.FamilySymbol GetCrossFromDocument(Conduit curve1, Conduit curve2, Conduit curve3, Conduit curve4,
            MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetElbowFromDocument(Conduit curve1, Conduit curve2, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetMultiShapeTransitionFromDocument(Conduit curve1, Conduit curve2, MEPCurveConnectOptions options)
        {
            return null;
        }

        /// <summary>
        /// Unlike the other lookups, the tap lookup takes a single conduit; like them, it leaves
        /// the handling of a missing symbol to the base class.
        /// </summary>
        protected override Autodesk.Revit.DB.FamilySymbol GetTapFromDocument(Conduit curve, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetTeeFromDocument(Conduit curve1, Conduit curve2, Conduit curve3, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetTransitionFromDocument(Conduit curve1, Conduit curve2, MEPCurveConnectOptions options)
        {
            return null;
        }

        protected override Autodesk.Revit.DB.FamilySymbol GetUnionFromDocument(Conduit curve1, Conduit curve2, Conduit curve3, MEPCurveConnectOptions options)
        {
            return null;
        }
    }
}
