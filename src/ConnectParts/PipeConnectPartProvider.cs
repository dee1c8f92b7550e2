/*
 * Serves pipe fittings by binding Pipe into the generic provider, leaving all part choices to the
 * inherited lookup.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Braletor.Galrovio.Revit.ConnectParts.Base;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.ConnectParts
{
    /// <summary>
    /// 默认的水管连接件提供者
    /// </summary>
    internal class PipeConnectPartProvider : GenericMEPCurveConnectPartProvider<Pipe>
    {
        /// <summary>
        /// Each hook returns null, so every pipe fitting comes from curve1's routing preferences
        /// or, failing that, from the pipe type's own fittings. IsValid accepts only arrays where
        /// every element is a Pipe.
        /// </summary>
        protected override FamilySymbol GetCrossFromDocument(Pipe curve1, Pipe curve2, Pipe curve3, Pipe curve4, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetElbowFromDocument(Pipe curve1, Pipe curve2, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetMultiShapeTransitionFromDocument(Pipe curve1, Pipe curve2,
            MEPCurveConnectOptions options) => null;

        /// <summary>
        /// A pipe tap is therefore taken directly from the pipe type's Tap property.
        /// </summary>
        protected override FamilySymbol GetTapFromDocument(Pipe curve, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetTeeFromDocument(Pipe curve1, Pipe curve2, Pipe curve3, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetTransitionFromDocument(Pipe curve1, Pipe curve2, MEPCurveConnectOptions options) => null;

        protected override FamilySymbol GetUnionFromDocument(Pipe curve1, Pipe curve2, Pipe curve3, MEPCurveConnectOptions options) => null;
    }
}
