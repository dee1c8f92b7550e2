/*
 * Geometric helpers for Revit curves: a midpoint, a copy flattened to Z = 0, and the start-to-end
 * direction. The midpoint and flattening methods catch exceptions and return null, so callers must
 * check for null.
 */
using System;
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class CurveExtensions
    {
        /// <summary>
        /// 获取曲线的中点坐标
        /// 对于直线类曲线，返回的是两端点的中点;
        /// 对于其他曲线，返回的是归一化参数0.5处的点;
        /// </summary>
        /// <param name="curve">对Curve的扩展方法</param>
        public static XYZ GetMidPoint(this Curve curve)
        {
            try
            {
                // For a line, averaging the two endpoints gives the exact midpoint without
                // evaluating parameters.
                if (curve is Line line)
                {
                    return (line.GetEndPoint(0) + line.GetEndPoint(1)) / 2;
                }

                // With normalized = true, 0.5 is halfway through the parameter range, which need
                // not be halfway along the length on every curve type.
                return curve.Evaluate(0.5, true);
            }
            catch (Exception)
            {
                return null;
            }

        }

        /// <summary>
        /// 消除当前曲线XYZ的Z轴坐标
        /// </summary>
        /// <typeparam name="T">Curve类型或其派生类型</typeparam>
        /// <param name="curve">曲线</param>
        /// <returns>处理过的曲线</returns>
        public static T JustToZ0<T>(this Curve curve) where T : Curve
        {
            if (curve == null)
            {
                return null;
            }

            try
            {
                if (curve is Line line)
                {
                    XYZ p1 = line.GetEndPoint(0);
                    XYZ p2 = line.GetEndPoint(1);
                    // double.Epsilon is the smallest positive double, so this only passes for
                    // endpoints already at exactly Z = 0, and the same instance is returned.
                    if (Math.Abs(p1.Z) < double.Epsilon && Math.Abs(p2.Z) < double.Epsilon)
                    {
                        return line as T;
                    }

                    // A vertical line collapses to coincident points here, so CreateBound throws
                    // and the catch returns null.
                    return Line.CreateBound(p1.JustToZ0(), p2.JustToZ0()) as T;
                }

                if (curve is Arc arc)
                {
                    // The arc is rebuilt around the flattened centre, keeping its radius, end
                    // parameters and X/Y directions unchanged.
                    return Arc.Create(arc.Center.JustToZ0(), arc.Radius,
                        arc.GetEndParameter(0), arc.GetEndParameter(1), arc.XDirection, arc.YDirection) as T;
                }
            }
            catch (Exception)
            {
                return null;
            }

            // Curve types other than Line and Arc, or a T that the result cannot be cast to, give
            // null.
            return null;
        }

        internal static XYZ Direction(this Curve curve)
        {
            // This is the chord direction from start to end, so for an arc it is not the tangent
            // at either end.
            return (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }
    }
}
