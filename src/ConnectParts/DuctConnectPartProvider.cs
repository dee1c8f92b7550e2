/*
 * Serves duct fittings by binding Duct into the generic provider without choosing any parts
 * itself.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Braletor.Galrovio.Revit.ConnectParts.Base;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.ConnectParts
{
    /// <summary>
    /// 默认的风管连接件提供者
    /// </summary>
    internal class DuctConnectPartProvider : GenericMEPCurveConnectPartProvider<Duct>
    {
        /// <summary>
        /// Every hook returns null, so each fitting request for ducts falls back to curve1's
        /// routing preferences or the fittings set on its duct type. IsValid accepts only arrays
        /// made entirely of Duct.
        /// </summary>
        protected override FamilySymbol GetCrossFromDocument(Duct curve1, Duct curve2, Duct curve3, Duct curve4, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetElbowFromDocument(Duct curve1, Duct curve2, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetMultiShapeTransitionFromDocument(Duct curve1, Duct curve2,
            MEPCurveConnectOptions options) => null;

        /// <summary>
        /// A duct tap therefore always comes straight from the duct type's Tap property.
        /// </summary>
        protected override FamilySymbol GetTapFromDocument(Duct curve, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetTeeFromDocument(Duct curve1, Duct curve2, Duct curve3, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetTransitionFromDocument(Duct curve1, Duct curve2, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetUnionFromDocument(Duct curve1, Duct curve2, Duct curve3, MEPCurveConnectOptions options) => null;
    }
}
