/*
 * Lazily derives the geometry that a connection between two curves of the same type needs: their
 * base lines, the joint of those lines, each line's near and far end relative to the joint, the
 * directions away from the joint and the angle between them. It also derives the end profile
 * shapes and which curve has the smaller cross section. Each property fills a private field on
 * first read and returns that field afterwards, so later reads keep the first result even if the
 * curves change. Most values chain through Line1, Line2 and Joint.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Extensions;
using Braletor.Galrovio.Revit.Options;

namespace Braletor.Galrovio.Revit.Connectors
{
    internal class MEPCurveConnectContext<T> : MEPCurveConnectContext where T : MEPCurve
    {
        /// <summary>
        /// Sets both the base properties and the hiding typed properties to the same curves, so
        /// base code and typed code see identical elements.
        /// </summary>
        public MEPCurveConnectContext(T curve1, T curve2, MEPCurveConnectOptions options) : base(curve1, curve2
                                                                                              , options)
        {
            Curve1 = curve1;
            Curve2 = curve2;
        }

        /// <summary>
        /// Measures the angle between the two directions that run from the joint toward each line's
        /// near end; when Joint is null, both directions are zero vectors.
        /// </summary>
        internal double Angle => _angle ?? (_angle = DirectionFromJoint1.AngleTo(DirectionFromJoint2)).Value;

        internal new T Curve1 { get; }

        internal new T Curve2 { get; }

        /// <summary>
        /// Takes the joint minus the near end, normalizes it and negates it, giving the unit vector
        /// from the joint toward the near end; for example, joint (0,0,0) and near end (2,0,0) give
        /// (1,0,0). A null joint yields XYZ.Zero, which is then cached.
        /// </summary>
        internal XYZ DirectionFromJoint1 => _directionFromJoint1
                                         ?? (_directionFromJoint1 = Joint?.Subtract(NearEndToJoint1)
                                                                          .Normalize().Negate() ?? XYZ.Zero);

        internal XYZ DirectionFromJoint2 => _directionFromJoint2
                                         ?? (_directionFromJoint2 = Joint?.Subtract(NearEndToJoint2)
                                                                          .Normalize().Negate() ?? XYZ.Zero);

        internal XYZ FarEndToJoint1 => _farEndToJoint1
                                    ?? (_farEndToJoint1 = Line1?.GetEndPointFarthestToPoint(Joint));

        internal XYZ FarEndToJoint2 => _farEndToJoint2
                                    ?? (_farEndToJoint2 = Line2?.GetEndPointFarthestToPoint(Joint));

        /// <summary>
        /// The nullable field caches a false result too, so the containment test runs only once.
        /// </summary>
        internal bool IsJointOnLine1 => (_isJointOnLine1 ?? (_isJointOnLine1 = Line1.ContainsPoint(Joint, true, false)))
                                     .HasValue && _isJointOnLine1.Value;

        internal bool IsJointOnLine2 => (_isJointOnLine2 ?? (_isJointOnLine2 = Line2.ContainsPoint(Joint, true, false)))
                                     .HasValue && _isJointOnLine2.Value;

        /// <summary>
        /// A null joint is not cached by this pattern, so a missing joint is recomputed on every
        /// read.
        /// </summary>
        internal XYZ Joint => _joint ?? (_joint = Line1.GetJointWith(Line2, false));

        internal Line Line1 => _line1 ?? (_line1 = Curve1.GetBaseCurve<Line>());

        internal Line Line2 => _line2 ?? (_line2 = Curve2.GetBaseCurve<Line>());

        internal XYZ NearEndToJoint1 => _nearEndToJoint1
                                     ?? (_nearEndToJoint1 = Line1?.GetEndPointNearestToPoint(Joint));

        internal XYZ NearEndToJoint2 => _nearEndToJoint2
                                     ?? (_nearEndToJoint2 = Line2?.GetEndPointNearestToPoint(Joint));

        /// <summary>
        /// Returns the profile of the curve's first physical connector, or Invalid when the curve
        /// has none; Invalid is cached like any other value.
        /// </summary>
        internal ConnectorProfileType Shape1 => (_shape1 ?? (_shape1 = Curve1.GetPhysicalConnectors<T>()
                                                                             .FirstOrDefault()
                                                                             ?.Shape ?? ConnectorProfileType.Invalid))
                                             .Value;

        internal ConnectorProfileType Shape2 => (_shape2 ?? (_shape2 = Curve2.GetPhysicalConnectors<T>()
                                                                             .FirstOrDefault()
                                                                             ?.Shape ?? ConnectorProfileType.Invalid))
                                             .Value;

        /// <summary>
        /// Keeps the curve with the smaller width times height, and on a tie Curve1 wins; for
        /// example, 0.5×0.5 = 0.25 against 0.3×0.4 = 0.12 selects Curve2.
        /// </summary>
        public T ThinnerCurve => _thinnerCurve ?? (_thinnerCurve = new[] { Curve1, Curve2 }.Aggregate(
            (result, curve) => result.GetWidth() * result.GetHeight() > curve.GetWidth() * curve.GetHeight() ? curve : result));

        /// <summary>
        /// Compares by element Id, so ThickerCurve is always the other curve of the pair, even on a
        /// tie.
        /// </summary>
        public T ThickerCurve => _thickerCurve
                              ?? (_thickerCurve = ThinnerCurve.Id == Curve1.Id ? Curve2 : Curve1);

        private double? _angle;
        private XYZ _directionFromJoint1;
        private XYZ _directionFromJoint2;
        private XYZ _farEndToJoint1;
        private XYZ _farEndToJoint2;
        private bool? _isJointOnLine1;
        private bool? _isJointOnLine2;
        private XYZ _joint;
        private Line _line1;
        private Line _line2;
        private XYZ _nearEndToJoint1;
        private XYZ _nearEndToJoint2;
        private ConnectorProfileType? _shape1;
        private ConnectorProfileType? _shape2;
        private T _thinnerCurve;
        private T _thickerCurve;
    }
}
