/*
 * Keeps the state of a search over connected curves: a lazily created history map, a stack of
 * visited elements that forms the current route, and a graph rooted at the start curve.
 * AddCurveToGraph hangs a curve under the route's most recent T, so the route must already hold
 * one. MakeRing tags the graph nodes of the route's curves with one fresh ring id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;

namespace Braletor.Galrovio.Revit.Internal
{
    internal class SearchConnectedMEPCurveContext<T> where T : MEPCurve
    {
        private Dictionary<ElementId, T> _history;

        private Stack<Element> _route;

        internal SearchConnectedMEPCurveContext(T root)
        {
            RootNode = new MEPCurveGraphNode<T>(root);
        }

        internal Dictionary<ElementId, T> History => _history ?? (_history = new Dictionary<ElementId, T>());

        internal MEPCurveGraphNode<T> RootNode { get; }

        internal Stack<Element> Route => _route ?? (_route = new Stack<Element>());

        internal void AddCurveToGraph(T curve)
        {
            // Stack enumeration starts at the top, so this finds the most recently pushed T; with
            // no T on the route this throws.
            Element previousCurve = Route.FirstOrDefault(element => element is T);

            if (previousCurve == null)
            {
                throw new NullReferenceException("No curve found in visit history stack");
            }

            var previousCurveNode = RootNode.BreadthFirstSearchForFirstOccurrence(node => node.Curve.Id == previousCurve.Id);

            previousCurveNode.AddCurve(curve);
        }

        internal void MakeRing(T curve)
        {
            var ringId = Guid.NewGuid().ToString();

            // The array is top first; SkipWhile drops only the leading entries that carry the
            // curve's own id.
            var elementIds = Route
                             .ToArray()
                             .SkipWhile(e => e.Id == curve.Id)
                             .Where(e => e is T)
                             .ToDictionary(e => e.Id.IntegerValue, e => e);

            var ringNodes = RootNode.BreadthFirstSearch(node => elementIds.ContainsKey(node.Id)).ToList();
            ringNodes.ForEach(node => { node.AddToRing(ringId); });
        }
    }
}
