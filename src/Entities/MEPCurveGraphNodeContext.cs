/*
 * Holds the state shared by all nodes of one graph: the set of every node and the set of ring ids.
 * Each set is created on first access and handed out as the live set, so callers change it
 * directly.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Entities
{
    public class MEPCurveGraphNodeContext<T> where T : MEPCurve
    {
        #region Fields

        private HashSet<MEPCurveGraphNode<T>> _allNodes;
        private HashSet<string> _rings;

        #endregion

        #region Properties

        public HashSet<MEPCurveGraphNode<T>> AllNodes => _allNodes ?? (_allNodes = new HashSet<MEPCurveGraphNode<T>>());

        public HashSet<string> Rings => _rings ?? (_rings = new HashSet<string>());

        #endregion
    }
}
