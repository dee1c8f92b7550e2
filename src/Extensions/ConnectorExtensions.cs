/*
 * Extension methods on Revit connectors find the element a connector is physically joined to and
 * walk networks of MEP curves of type T. GetCoupledConnector scans AllRefs, and GetConnectedCurve
 * builds on it. The graph search starts in GetConnectedCurveGraph or the enumerable
 * GetConnectedCurves. Each builds a fresh SearchConnectedMEPCurveContext and pushes the root curve
 * onto its Route. The recursive overload then handles each connector's owner. A curve of type T is
 * added to the graph, checked for rings, recorded in History and, when Recursive is set, expanded
 * through the curve's own GetConnectedCurves. A FamilyInstance owner, such as a fitting, is passed
 * through to its own overload.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Braletor.Galrovio.Revit.Entities;
using Braletor.Galrovio.Revit.Internal;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class ConnectorExtensions
    {
        /// <summary>
        /// Returns null when nothing is coupled or the coupled owner is not an MEPCurve, for
        /// example a fitting or equipment.
        /// </summary>
        public static MEPCurve GetConnectedCurve(this Connector connector)
        {
            return connector.GetCoupledConnector()?.Owner as MEPCurve;
        }

        /// <summary>
        /// Takes the first physical connector in AllRefs, in the order AllRefs gives, whose owner
        /// differs from this connector's owner; returns null when none qualifies.
        /// </summary>
        public static Connector GetCoupledConnector(this Connector connector)
        {
            return connector.AllRefs.OfType<Connector>()
                .FirstOrDefault(c => IsPhysical(c) && c.Owner.UniqueId != connector.Owner.UniqueId);
        }

        /// <summary>
        /// 判断两个Connector是否相等
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="another"></param>
        /// <returns></returns>
        public static bool IsEqualTo(this Connector connector, Connector another)
        {
            // Both ids are compared so that connectors with the same Id on different elements do
            // not count as equal.
            return connector.Id.Equals(another.Id) && connector.Owner.Id.Equals(another.Owner.Id);
        }

        /// <summary>
        /// 判断Connector是否为物理性连接点
        /// 只有管道（MEPCurve）、风管（Duct）、电缆桥架和线管（Cable Tray and Conduit）才能判断出连接点是否为物理性的
        /// </summary>
        /// <param name="connector"></param>
        /// <returns></returns>
        public static bool IsPhysical(this Connector connector)
        {
            // Only End, Curve and CableTrayConduit count as physical; every other ConnectorType
            // returns false.
            return connector.ConnectorType == ConnectorType.End ||
                   connector.ConnectorType == ConnectorType.Curve ||
                   connector.ConnectorType == ConnectorType.CableTrayConduit;
        }

        #region 查找连接图
        /// <summary>
        /// Returns the context's root node; with a null connector the root has no children because
        /// no search runs.
        /// </summary>
        internal static MEPCurveGraphNode<T> GetConnectedCurveGraph<T>(this Connector connector, T rootCurve, SearchConnectedMEPCurveOptions<T> options)
            where T : MEPCurve
        {
            // A null options argument means default options, so callers may pass null.
            options = options ?? new SearchConnectedMEPCurveOptions<T>();
            var context = new SearchConnectedMEPCurveContext<T>(rootCurve);
            // The root sits on the Route so the end condition sees it and a path that returns to
            // it is detected as a ring.
            context.Route.Push(rootCurve);

            if (connector != null)
            {
                GetConnectedCurves(connector, options, context);
            }

            return context.RootNode;
        }

        /// <summary>
        /// 获取与某MEP图元的某连接器连接的的线类/管类图元
        /// </summary>
        /// <param name="connector"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        internal static System.Collections.Generic.IEnumerable<T> GetConnectedCurves<T>(this Connector connector, T rootCurve, SearchConnectedMEPCurveOptions<T> options)
            where T : MEPCurve
        {
            // Same setup as the graph variant, but returns the curves collected in History instead
            // of the node tree; a null connector is not guarded here.
            options = options ?? new SearchConnectedMEPCurveOptions<T>();
            var context = new SearchConnectedMEPCurveContext<T>(rootCurve);
            context.Route.Push(rootCurve);

            GetConnectedCurves(connector, options, context);

            return context.History.Values;
        }

        /// <summary>
        /// One recursion step: the connector's owner decides whether the walk records a curve,
        /// passes through a family instance, or stops.
        /// </summary>
        internal static void GetConnectedCurves<T>(this Connector connector, SearchConnectedMEPCurveOptions<T> options, SearchConnectedMEPCurveContext<T> context)
            where T : MEPCurve
        {
            options = options ?? new SearchConnectedMEPCurveOptions<T>();
            // Owners that are neither T nor a FamilyInstance end this branch silently.
            if (connector.Owner is T connectedCurve)
            {
                // The end condition gets the candidate plus the T curves on the current route;
                // true skips the curve entirely, while a null condition never stops the walk.
                if (!(options.EndCondition?.Invoke(connectedCurve, context.Route.Where(e => (e is T))
                    .Cast<T>()
                    .ToList()) ?? false))
                {
                    context.AddCurveToGraph(connectedCurve);
                    // Meeting a curve that is already on the current route means the path closed
                    // on itself.
                    if (context.Route.Any(c => c.Id == connectedCurve.Id))
                    {
                        context.MakeRing(connectedCurve);
                    }

                    // The root counts as visited, so it is walked once and never collected.
                    if (connectedCurve.Id != context.RootNode.Curve.Id && !context.History.ContainsKey(connectedCurve.Id))
                    {
                        // Recording before recursing stops cyclic networks from looping forever,
                        // because a curve already in History is never expanded again.
                        context.History.Add(connectedCurve.Id, connectedCurve);
                        // With Recursive false only curves reached directly from the starting
                        // connector are collected.
                        if (options.Recursive)
                        {
                            connectedCurve.GetConnectedCurves(options, context);
                        }
                    }
                }
            }
            else if (connector.Owner is FamilyInstance connectedFamily)
            {
                // MEP专项族的连接器的Owner是FamilyInstance
                connectedFamily.GetConnectedCurves(options, context);
            }
        }
        #endregion
    }
}
