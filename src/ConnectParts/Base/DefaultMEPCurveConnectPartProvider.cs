/*
 * Picks the fitting family symbol (elbow, tee, cross, transition, union, tap or multi-shape
 * transition) used to join MEP curves, looking only at the type of the first curve passed in. Most
 * getters go through GetMEPPart, which asks the type's routing preference manager for a part that
 * matches the curve's width. If none is found, GetMEPPart falls back to the fitting set directly
 * on the MEPCurveType. Taps and multi-shape transitions are read straight from the type.
 * Subclasses decide in IsValid which curves they serve.
 */
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Interfaces;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.ConnectParts.Base
{
    /// <summary>
    /// 默认的风管水管连接件提供者
    /// </summary>
    internal abstract class DefaultMEPCurveConnectPartProvider : RevitContextObject, IMEPCurveConnectPartProvider
    {
        public abstract bool IsValid(MEPCurveConnectOptions options, params MEPCurve[] curves);

        public virtual FamilySymbol GetCross(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurve curve4, MEPCurveConnectOptions options) => GetMEPPart(curve1, RoutingPreferenceRuleGroupType.Crosses);

        public virtual FamilySymbol GetElbow(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options) => GetMEPPart(curve1, RoutingPreferenceRuleGroupType.Elbows);

        /// <summary>
        /// Skips routing preferences entirely and returns null when curve1's element type is not an
        /// MEPCurveType.
        /// </summary>
        public virtual FamilySymbol GetMultiShapeTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options) => (curve1.GetElementType() as MEPCurveType)?.MultiShapeTransition;

        public virtual FamilySymbol GetTap(MEPCurve curve, MEPCurveConnectOptions options) => (curve.GetElementType() as MEPCurveType)?.Tap;

        public virtual FamilySymbol GetTee(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options) => GetMEPPart(curve1, RoutingPreferenceRuleGroupType.Junctions);

        public virtual FamilySymbol GetTransition(MEPCurve curve1, MEPCurve curve2, MEPCurveConnectOptions options) => GetMEPPart(curve1, RoutingPreferenceRuleGroupType.Transitions);

        public virtual FamilySymbol GetUnion(MEPCurve curve1, MEPCurve curve2, MEPCurve curve3, MEPCurveConnectOptions options) => GetMEPPart(curve1, RoutingPreferenceRuleGroupType.Unions);

        private FamilySymbol GetMEPPart(MEPCurve curve, RoutingPreferenceRuleGroupType groupType, RoutingPreferenceErrorLevel errorLevel = RoutingPreferenceErrorLevel.None)
        {
            // A curve whose element type is not an MEPCurveType has neither routing preferences
            // nor fallback fittings, so there is nothing to return but null.
            if (!(curve.GetElementType() is MEPCurveType type))
            {
                return null;
            }

            // Rules are matched against one condition built from the curve's width, at the given
            // error level, which is None unless a caller passes another.
            var conditions = new RoutingConditions(errorLevel);
            // A missing or invalid part id, or one that does not resolve to a FamilySymbol in
            // ActiveDocument, falls through to the type's own fitting: Elbows gives Elbow;
            // Junctions gives Tap unless the preferred junction type is Tee, in which case it
            // gives Tee; Crosses gives Cross, Transitions gives Transition, Unions gives Union,
            // and any other group gives null.
            conditions.AppendCondition(new RoutingCondition(curve.GetWidth()));


            //找到里面的连接件
            var connectPartId = type.RoutingPreferenceManager?.GetMEPPartId(groupType, conditions);
            //有则使用
            var connectPart =
                connectPartId != null && connectPartId != ElementId.InvalidElementId
                    ? ActiveDocument.GetElement(connectPartId) as FamilySymbol
                    : null;
            //找到管系本身自带的连接件，没有则返回null
            return connectPart == null
                ? groupType == RoutingPreferenceRuleGroupType.Elbows
                    ? type.Elbow
                    : groupType == RoutingPreferenceRuleGroupType.Junctions &&
                      type.PreferredJunctionType != JunctionType.Tee
                        ? type.Tap
                        : groupType == RoutingPreferenceRuleGroupType.Junctions
                            ? type.Tee
                            : groupType == RoutingPreferenceRuleGroupType.Crosses
                                ? type.Cross
                                : groupType == RoutingPreferenceRuleGroupType.Transitions ? type.Transition
                                : groupType == RoutingPreferenceRuleGroupType.Unions ? type.Union : null
                : connectPart;
        }
    }
}
