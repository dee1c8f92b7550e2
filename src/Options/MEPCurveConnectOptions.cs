/*
 * Settable connection settings: the type ids of cross, elbow, tap and tee fittings, an angle, and
 * a list of curve classes that is built lazily.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Braletor.Galrovio.Revit.Options
{
    public class MEPCurveConnectOptions
    {
        private List<Type> _mepCurveTypes;

        public ElementId Cross { get; set; }

        public ElementId Elbow { get; set; }

        /// <summary>
        /// Built on first read with Pipe, Duct, CableTray and Conduit; the same list is kept
        /// afterwards, so callers can add or remove entries on it.
        /// </summary>
        public List<Type> MEPCurveTypes => _mepCurveTypes ?? (_mepCurveTypes = new List<Type>
                                               {
                                                   typeof(Pipe),
                                                   typeof(Duct),
                                                   typeof(CableTray),
                                                   typeof(Conduit)
                                               });

        public ElementId Tap { get; set; }

        public ElementId Tee { get; set; }

        /// <summary>
        /// The angle is in radians, so the default π/2 is a right angle.
        /// </summary>
        public double Angle { get; set; } = Math.PI / 2;
    }
}
