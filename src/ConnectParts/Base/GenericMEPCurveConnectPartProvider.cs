/*
 * Restricts the default provider to one curve class T, such as Duct or Pipe, and adds a hook per
 * fitting kind where subclasses can choose a part themselves. Each public getter first checks that
 * every curve it receives is a T. If so, it calls the matching FromDocument hook and falls back to
 * the inherited default lookup only when the hook returns null. If any curve is not a T, the hook
 * is skipped and the default lookup runs directly.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.ConnectParts.Base
{
    /// <summary>
    /// 为风管水管设计的增加类型判定拦截处理方法的连接件提供者
    /// </summary>
    /// <typeparam name="T">风管或者水管的类型</typeparam>
    internal abstract class GenericMEPCurveConnectPartProvider<T> : DefaultMEPCurveConnectPartProvider where T : MEPCurve
    {
        /// <summary>
        /// Example with T = Duct: four ducts reach GetCrossFromDocument, while three ducts and one
        /// pipe go straight to the base cross lookup, which reads only curve1's routing
        /// preferences.
        /// </summary>
        public override FamilySymbol GetCross(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurve curve4, MEPCurveConnectOptions options)
        {
            return curve1 is T c1 && curve2 is T c2 && curve3 is T c3 && curve4 is T c4
                ? GetCrossFromDocument(c1, c2, c3, c4, options) ?? base.GetCross(curve1, curve2, curve3, curve4, options)
                : base.GetCross(curve1, curve2, curve3, curve4, options);
        }

        /// <summary>
        /// Both curves must be T, because the hook takes two typed curves. A mixed pair uses
        /// curve1's type for the default elbow.
        /// </summary>
        public override FamilySymbol GetElbow(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options) => curve1 is T c1 && curve2 is T c2
            ? GetElbowFromDocument(c1, c2, options) ?? base.GetElbow(curve1, curve2, options)
            : base.GetElbow(curve1, curve2, options);

        public override FamilySymbol GetMultiShapeTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options)
        {
            return curve1 is T c1 && curve2 is T c2
                ? GetMultiShapeTransitionFromDocument(c1, c2, options) ??
                  base.GetMultiShapeTransition(curve1, curve2, options)
                : base.GetMultiShapeTransition(curve1, curve2, options);
        }

        /// <summary>
        /// One curve is enough here. When the hook returns null, the tap comes from the curve's own
        /// MEPCurveType, or is null if there is none.
        /// </summary>
        public override FamilySymbol GetTap(MEPCurve curve, MEPCurveConnectOptions options)
        {
            return curve is T c ? GetTapFromDocument(c, options) ?? base.GetTap(curve, options) : base.GetTap(curve, options);
        }

        public override FamilySymbol GetTee(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options)
        {
            return curve1 is T c1 && curve2 is T c2 && curve3 is T c3
                ? GetTeeFromDocument(c1, c2, c3, options) ?? base.GetTee(curve1, curve2, curve3, options)
                : base.GetTee(curve1, curve2, curve3, options);
        }

        public override FamilySymbol GetTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options)
        {
            return curve1 is T c1 && curve2 is T c2
                ? GetTransitionFromDocument(c1, c2, options) ?? base.GetTransition(curve1, curve2, options)
                : base.GetTransition(curve1, curve2, options);
        }

        /// <summary>
        /// Unions check three curves, as tees do, though only curve1 reaches the base lookup.
        /// </summary>
        public override FamilySymbol GetUnion(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options)
        {
            return curve1 is T c1 && curve2 is T c2 && curve3 is T c3
                ? GetUnionFromDocument(c1, c2, c3, options) ?? base.GetUnion(curve1, curve2, curve3, options)
                : base.GetUnion(curve1, curve2, curve3, options);
        }

        /// <summary>
        /// True only when every passed curve is a T. A null entry fails the is-T test, and an empty
        /// array yields true because All holds vacuously.
        /// </summary>
        public override bool IsValid(MEPCurveConnectOptions options, params MEPCurve[] curves) => curves.All(curve => curve is T);

        /// <summary>
        /// Hooks receive curves already cast to T. Returning null hands the request back to the
        /// default lookup in DefaultMEPCurveConnectPartProvider.
        /// </summary>
        protected abstract FamilySymbol GetCrossFromDocument(T curve1, T curve2, T curve3, T curve4, MEPCurveConnectOptions options);

        protected abstract FamilySymbol GetElbowFromDocument(T curve1, T curve2, MEPCurveConnectOptions options);

        protected abstract FamilySymbol GetMultiShapeTransitionFromDocument(T curve1, T curve2, MEPCurveConnectOptions options);

        protected abstract FamilySymbol GetTapFromDocument(T curve, MEPCurveConnectOptions options);

        protected abstract FamilySymbol GetTeeFromDocument(T curve1, T curve2, T curve3, MEPCurveConnectOptions options);

        protected abstract FamilySymbol GetTransitionFromDocument(T curve1, T curve2, MEPCurveConnectOptions options);

        protected abstract FamilySymbol GetUnionFromDocument(T curve1, T curve2, T curve3, MEPCurveConnectOptions options);
    }
}
