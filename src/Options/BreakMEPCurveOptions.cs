/*
 * Settable holder for a direction point and a reserved-space length.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Options
{
    public class BreakMEPCurveOptions
    {
        public XYZ DirectionPoint { get; set; }

        public double SpaceReserved { get; set; }
    }
}
