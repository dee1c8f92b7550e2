/*
 * Point and vector helpers on XYZ: nearest and farthest search, parallel and perpendicular tests,
 * dropping Z, and slope between two points.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class XYZExtensions
    {
        /// <summary>
        /// 返回与当前点最远的点
        /// </summary>
        /// <param name="point">当前点</param>
        /// <param name="points">进行判断的点</param>
        public static XYZ Farthest(this XYZ point, params XYZ[] points)
        {
            // Ties keep the later point. An empty array makes Aggregate throw
            // InvalidOperationException, and passing the same instance twice makes ToDictionary
            // throw. Example: from (0,0,0) among (1,0,0) and (0,3,0) this returns (0,3,0).
            return points.ToDictionary(p => p, point.DistanceTo)
                .Aggregate((result, p) => result.Value > p.Value ? result : p).Key;
        }
        
        /// <summary>
        /// 判断两个向量是否平行
        /// </summary>
        public static bool IsParalleledWith(this XYZ xyz, XYZ another)
        {
            // Works on unnormalised vectors, so a zero vector counts as parallel to anything and
            // very short vectors can pass on size alone.
            return xyz.CrossProduct(another).IsAlmostEqualTo(XYZ.Zero);
        }
        
        public static bool IsPerpendicularWith(this XYZ xyz, XYZ another, double tolerance = Constants.Tolerance)
        {
            // Compares the raw dot product, so for non-unit vectors the allowed angle shrinks as
            // the vector lengths grow.
            return System.Math.Abs(xyz.DotProduct(another)) < tolerance;
        }

        public static XYZ JustToZ0(this XYZ point)
        {
            if (point == null)
            {
                return point;
            }
            return new XYZ(point.X, point.Y, 0);
        }

        /// <summary>
        /// 返回与当前点最近的点
        /// </summary>
        /// <param name="point">当前点</param>
        /// <param name="points">进行判断的点</param>
        public static XYZ Nearest(this XYZ point, params XYZ[] points)
        {
            // Ties keep the earlier point; empty input throws as in Farthest.
            return points.ToDictionary(p => p, point.DistanceTo).Aggregate((result, p) => result.Value > p.Value ? p : result).Key;
        }

        public static double SlopeTo(this XYZ point, XYZ another)
        {
            var deltaZ = another.Z - point.Z;
            var deltaXY = System.Math.Sqrt(System.Math.Pow(another.X - point.X, 2) + System.Math.Pow(another.Y - point.Y, 2));
            // Rise over horizontal run: from (0,0,0) to (3,4,5) the run is 5 and the slope is 1.
            // Vertically stacked points give infinity and identical points give NaN.
            return deltaZ / deltaXY;
        }
    }
}
