/*
 * Models connected MEP curves as an undirected graph. Each node wraps one curve, a set of
 * neighbours and a set of ring ids, and shares a context that records every node and ring id of
 * the graph. AddCurve and AddNode link nodes in both directions. The traversals start at any node
 * and skip nodes already in a visited set, so cycles end the walk; they differ in when the
 * callback or selector runs and in the order nodes are reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Entities
{
    public class MEPCurveGraphNode<T> where T : MEPCurve
    {
        #region Fields

        private MEPCurveGraphNodeContext<T> _context;
        private int? _id;
        /// <summary>
        /// Nodes are hashed by curve id, but Equals is not overridden, so this and every other node
        /// set tells nodes apart by reference: two nodes for the same curve are both kept.
        /// </summary>
        private HashSet<MEPCurveGraphNode<T>> _innerConnectedNodes;
        private HashSet<string> _ringIds;

        #endregion

        #region Constructors

        internal MEPCurveGraphNode(T element) : this(element, null) { }

        private MEPCurveGraphNode(T element, MEPCurveGraphNodeContext<T> context)
        {
            Curve = element;
            _context = context;
            // Only a node with a curve is registered. A root, given no context, starts a new
            // shared one, while a node made by AddCurve joins the caller's.
            if (Curve != null)
            {
                _context = _context ?? new MEPCurveGraphNodeContext<T>();
                _context.AllNodes.Add(this);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Both collection properties return fresh copies, so changing them leaves the node's own
        /// sets untouched.
        /// </summary>
        public ICollection<MEPCurveGraphNode<T>> ConnectedNodes => InnerConnectedNodes.ToList();

        public MEPCurveGraphNodeContext<T> Context => _context ?? (_context = new MEPCurveGraphNodeContext<T>());

        public T Curve { get; }

        public int Id => _id ?? (_id = Curve.Id.IntegerValue).Value;

        public ICollection<string> Rings => RingIds.ToList();

        private HashSet<MEPCurveGraphNode<T>> InnerConnectedNodes => _innerConnectedNodes ?? (_innerConnectedNodes = new HashSet<MEPCurveGraphNode<T>>());

        private HashSet<string> RingIds => _ringIds ?? (_ringIds = new HashSet<string>());

        #endregion

        #region Methods

        public void BreadthFirstIterate(GraphNodeIterationHandler action)
        {
            BreadthFirstIterate(action, new Stack<MEPCurveGraphNode<T>>(), new HashSet<MEPCurveGraphNode<T>>());
        }

        public IEnumerable<MEPCurveGraphNode<T>> BreadthFirstSearch(Func<MEPCurveGraphNode<T>, bool> selector)
        {
            var result = new List<MEPCurveGraphNode<T>>();
            if (selector(this))
                result.Add(this);
            BreadthFirstSearch(selector, new HashSet<MEPCurveGraphNode<T>>(), result);
            return result;
        }

        public MEPCurveGraphNode<T> BreadthFirstSearchForFirstOccurrence(Func<MEPCurveGraphNode<T>, bool> selector)
        {
            return BreadthFirstSearchForFirstOccurrence(selector, new HashSet<MEPCurveGraphNode<T>>());
        }

        public bool Contains(T curve)
        {
            // Looks through every node of the shared context, not just the neighbours, matching on
            // curve id.
            var node = Context.AllNodes.FirstOrDefault(n => n.Curve.Id == curve?.Id);
            return node != null;
        }

        public void DepthFirstIterate(GraphNodeIterationHandler action)
        {
            DepthFirstIterate(action, new Stack<MEPCurveGraphNode<T>>(), new HashSet<MEPCurveGraphNode<T>>());
        }

        public IEnumerable<MEPCurveGraphNode<T>> DepthFirstSearch(Func<MEPCurveGraphNode<T>, bool> selector)
        {
            var result = new List<MEPCurveGraphNode<T>>();
            DepthFirstSearch(selector, new HashSet<MEPCurveGraphNode<T>>(), result);
            return result;
        }

        public MEPCurveGraphNode<T> DepthFirstSearchForFirstOccurrence(Func<MEPCurveGraphNode<T>, bool> selector)
        {
            return DepthFirstSearchForFirstOccurrence(selector, new HashSet<MEPCurveGraphNode<T>>());
        }

        public override int GetHashCode()
        {
            return Curve.Id.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0}-{1}", Curve.GetType().Name, Id);
        }

        internal void AddCurve(T curve)
        {
            // A new node is created on each call, so adding a curve already in the graph gives it
            // a second node. AddNode's insert into AllNodes then finds the node the constructor
            // already registered.
            AddNode(new MEPCurveGraphNode<T>(curve, Context));
        }

        internal void AddNode(MEPCurveGraphNode<T> node)
        {
            InnerConnectedNodes.Add(node);
            node.InnerConnectedNodes.Add(this);
            // The node joins this node's context, but its own context field is left as it was.
            Context.AllNodes.Add(node);
        }

        internal void AddToRing(string ringId)
        {
            if (!RingIds.Contains(ringId))
                RingIds.Add(ringId);
            if (!Context.Rings.Contains(ringId))
                Context.Rings.Add(ringId);
        }

        /// <summary>
        /// Each node reports all its unvisited neighbours first and only then recurses into them
        /// one by one. The route runs from the start node to the reported node's parent, and the
        /// start node itself is never reported. A neighbour reached through an earlier sibling is
        /// reported again: in a triangle A-B-C started at A, C comes with [A] and then with [A, B].
        /// </summary>
        private void BreadthFirstIterate(GraphNodeIterationHandler action, Stack<MEPCurveGraphNode<T>> route, HashSet<MEPCurveGraphNode<T>> visited)
        {
            route = route ?? new Stack<MEPCurveGraphNode<T>>();
            visited = visited ?? new HashSet<MEPCurveGraphNode<T>>();
            if (visited.Add(this))
            {
                var childNodes = InnerConnectedNodes.Where(node => !visited.Contains(node)).ToList();
                // Reversing the stack puts the start node first, since a stack enumerates from its
                // most recent push.
                var newRoute = route.Reverse().ToList();
                newRoute.Add(this);
                childNodes.ForEach(node => action?.Invoke(node, newRoute));
                childNodes.ForEach(node =>
                {
                    route.Push(this);
                    node.BreadthFirstIterate(action, route, visited);
                    route.Pop();
                });
            }
        }

        private void BreadthFirstSearch(Func<MEPCurveGraphNode<T>, bool> selector, HashSet<MEPCurveGraphNode<T>> visited, List<MEPCurveGraphNode<T>> result)
        {
            visited = visited ?? new HashSet<MEPCurveGraphNode<T>>();
            result = result ?? new List<MEPCurveGraphNode<T>>();
            if (visited.Add(this))
            {
                var childNodes = InnerConnectedNodes.Where(node => !visited.Contains(node)).ToList();
                // Selector sees each child when it is listed; a child listed again through a
                // sibling is not added twice, and the node the search started from is never
                // tested here.
                result.AddRange(childNodes.Where(node => !result.Contains(node)).Where(selector));
                childNodes.ForEach(node => node.BreadthFirstSearch(selector, visited, result));
            }
        }

        /// <summary>
        /// Checks the node, then its direct neighbours, then descends fully into each neighbour in
        /// turn, so the hit is not always the shallowest. With branches A-B-D-F and A-C-E where E
        /// and F match, F is returned before E is reached.
        /// </summary>
        private MEPCurveGraphNode<T> BreadthFirstSearchForFirstOccurrence(Func<MEPCurveGraphNode<T>, bool> selector, HashSet<MEPCurveGraphNode<T>> visited)
        {
            if (selector(this))
                return this;
            visited = visited ?? new HashSet<MEPCurveGraphNode<T>>();
            if (visited.Add(this))
            {
                var childNodes = InnerConnectedNodes.Where(node => !visited.Contains(node)).ToArray();
                var result = childNodes.FirstOrDefault(selector);
                if (result == null)
                    result = childNodes.Select(node => node.BreadthFirstSearchForFirstOccurrence(selector, visited)).FirstOrDefault(node => node != null);
                return result;
            }
            return null;
        }

        /// <summary>
        /// action runs before the visited check, so a node reached by a second path is reported
        /// again. Here the route lists the nearest ancestor first and the start node last, the
        /// reverse of BreadthFirstIterate.
        /// </summary>
        private void DepthFirstIterate(GraphNodeIterationHandler action, Stack<MEPCurveGraphNode<T>> route, HashSet<MEPCurveGraphNode<T>> visited)
        {
            route = route ?? new Stack<MEPCurveGraphNode<T>>();
            visited = visited ?? new HashSet<MEPCurveGraphNode<T>>();
            action?.Invoke(this, route.ToList());
            if (visited.Add(this))
            {
                var childNodes = InnerConnectedNodes.Where(node => !visited.Contains(node)).ToList();
                childNodes.ForEach(node =>
                {
                    route.Push(this);
                    node.DepthFirstIterate(action, route, visited);
                    route.Pop();
                });
            }
        }

        private void DepthFirstSearch(Func<MEPCurveGraphNode<T>, bool> selector, HashSet<MEPCurveGraphNode<T>> visited, List<MEPCurveGraphNode<T>> result)
        {
            visited = visited ?? new HashSet<MEPCurveGraphNode<T>>();
            result = result ?? new List<MEPCurveGraphNode<T>>();
            // The selector is tested before the visited check, so in a triangle A-B-C where every
            // node matches, C is added twice.
            if (selector(this))
                result.Add(this);
            if (visited.Add(this))
            {
                var childNodes = InnerConnectedNodes.Where(node => !visited.Contains(node)).ToList();
                childNodes.ForEach(node => node.DepthFirstSearch(selector, visited, result));
            }
        }

        private MEPCurveGraphNode<T> DepthFirstSearchForFirstOccurrence(Func<MEPCurveGraphNode<T>, bool> selector, HashSet<MEPCurveGraphNode<T>> visited)
        {
            if (selector(this))
                return this;
            visited = visited ?? new HashSet<MEPCurveGraphNode<T>>();
            if (visited.Add(this))
                return InnerConnectedNodes.Where(node => !visited.Contains(node)).Select(node => node.DepthFirstSearchForFirstOccurrence(selector, visited)).FirstOrDefault(node => node != null);
            return null;
        }

        #endregion

        public delegate void GraphNodeIterationHandler(MEPCurveGraphNode<T> node, ICollection<MEPCurveGraphNode<T>> route);
    }
}
