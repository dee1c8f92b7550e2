/*
 * Tests connectivity among MEP curves by applying a pairwise connector predicate through AllPair.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Tools.Extensions;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class MEPCurvesExtensions
    {
        public static bool AreConnected<T>(this IEnumerable<T> curves) where T : MEPCurve
        {
            return curves.AllPair((first, second) =>
            {
                if (first == null)
                {
                    return false;
                }
                
                // A pair matches when some physical connector of first is coupled to a connector
                // whose owner is second; an uncoupled connector maps to InvalidElementId, so it
                // never matches an element.
                return first.GetPhysicalConnectors().Any(connector => (connector.GetCoupledConnector()?.Owner.Id ?? ElementId.InvalidElementId) == second?.Id);
            });
        }
    }
}
