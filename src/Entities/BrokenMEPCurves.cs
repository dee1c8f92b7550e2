/*
 * Immutable pair of MEP curves of one type: an original curve and a created curve, both set once
 * by the internal constructor.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Entities
{
    public class BrokenMEPCurves<T> where T : MEPCurve
    {
        internal BrokenMEPCurves(T original, T created)
        {
            this.Original = original;
            this.Created = created;
        }
        
        public T Created { get; }

        public T Original { get; }
    }
}
