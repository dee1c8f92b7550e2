/*
 * Works on family instances' MEP connectors and location curves. The closest and farthest lookups
 * score each physical connector by its distance to a point. GetConnectedCurves steps from each
 * physical connector to its coupled connector and continues the search there, using a shared
 * context whose Route stack records the instances on the current path. Other helpers read or
 * replace a line-based instance's location curve.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Braletor.Galrovio.Revit.Internal;
using Braletor.Galrovio.Revit.Options;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class FamilyInstanceExtensions
    {
        public static Connector GetConnectorClosestToPoint(this FamilyInstance instance, XYZ point)
        {
            // Ties keep the earlier connector because the comparison is strict: with distances 3,
            // 1 and 1 the second connector wins. With no physical connectors, Aggregate throws.
            return instance.GetPhysicalConnectors()
                .ToDictionary(connector => connector, connector => point.DistanceTo(connector.Origin))
                .Aggregate((selected, next) => selected.Value > next.Value ? next : selected).Key;
        }

        public static Connector GetConnectorFarthestToPoint(this FamilyInstance instance, XYZ point)
        {
            // Strict comparison again keeps the earlier connector on a tie; with no physical
            // connectors this throws too.
            return instance.GetPhysicalConnectors()
                .ToDictionary(connector => connector, connector => point.DistanceTo(connector.Origin))
                .Aggregate((selected, next) => selected.Value < next.Value ? next : selected).Key;
        }

        public static IEnumerable<Connector> GetConnectors(this FamilyInstance instance)
        {
            return instance.MEPModel.ConnectorManager.Connectors.OfType<Connector>();
        }

        public static IEnumerable<Connector> GetPhysicalConnectors(this FamilyInstance instance)
        {

            return instance.GetConnectors().Where(c => c.IsPhysical());
        }

        public static IEnumerable<Connector> GetPhysicalConnectors(this FamilyInstance instance,
            Func<Connector, bool> selector)
        {
            // A null selector keeps every physical connector.
            return instance.GetPhysicalConnectors().Where(connector => selector?.Invoke(connector) ?? true);
        }

        internal static void GetConnectedCurves<T>(this FamilyInstance instance,
            SearchConnectedMEPCurveOptions<T> options, SearchConnectedMEPCurveContext<T> context) where T : MEPCurve
        {
            options = options ?? new SearchConnectedMEPCurveOptions<T>();

            instance.GetConnectors()
                .Where(connector => connector.IsPhysical())
                .Select(connector => connector.GetCoupledConnector())
                .Where(connector => connector != null)
                .ToList()
                .ForEach(connector =>
                {
                    // If the top of the route is the element owning the coupled connector, that is
                    // where the search came from, so it is skipped and the search does not walk
                    // back.
                    if (context.Route.Count > 0 && context.Route.Peek().Id == connector.Owner.Id) return;
                    // The instance is pushed before recursing and popped afterwards, so Route
                    // always holds exactly the path down to the current connector.
                    context.Route.Push(instance);
                    connector.GetConnectedCurves(options, context);
                    context.Route.Pop();
                });
        }

        /// <summary>
        ///     默认行为：只能返回正确且为LocationCurve的基线，如果基线为Point，就会返回Null
        /// </summary>
        public static TCurve GetBaseCurve<TCurve>(this FamilyInstance familyInstance) where TCurve : Curve
        {
            // Returns null when the location is not a curve or the curve is not a TCurve, such as
            // an arc when a line is asked for.
            return familyInstance.GetBaseCurve() as TCurve;
        }
        
        public static Curve GetBaseCurve(this FamilyInstance familyInstance)
        {
            return (familyInstance?.Location as LocationCurve)?.Curve;
        }

        public static FamilyInstance SetBaseCurve(this FamilyInstance familyInstance, Line baseLine)
        {
            // Instances without a location curve, such as point-based ones, come back unchanged;
            // the instance is returned so calls can be chained.
            if (familyInstance?.Location is LocationCurve locationCurve)
            {
                locationCurve.Curve = baseLine;
            }
            return familyInstance;
        }
    }
}
