/*
 * Settings for a connected-curve search: a stop predicate that takes a curve and a collection of
 * curves, a recursive flag, and a root curve that only the internal constructor sets.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Internal;

namespace Braletor.Galrovio.Revit.Options
{
    public class SearchConnectedMEPCurveOptions<T> where T : MEPCurve
    {
        public SearchConnectedMEPCurveOptions()
        {
        }

        internal SearchConnectedMEPCurveOptions(T root)
        {
            RootCurve = root;
        }

        public Func<T, ICollection<T>, bool> EndCondition { get; set; }

        public bool Recursive { get; set; }

        internal T RootCurve { get; }
    }
}
