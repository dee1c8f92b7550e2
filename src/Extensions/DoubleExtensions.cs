using System;
using Autodesk.Revit.DB;
using Braletor.Galrovio.Revit.Entities;

namespace Braletor.Galrovio.Revit.Extensions
{
    /// <summary>
    /// 为double类型提供的扩展<br/>
    /// @date 2022/10/13
    /// </summary>
    public static class DoubleExtensions
    {
        /// <summary>
        /// 将把毫米体积转换成Revit内部单位体积
        /// </summary>
        /// <param name="cubeMillimeter">目标体积大小. 单位 立方毫米</param>
        /// <returns>转换体积大小. 单位 立方英尺</returns>
        public static double CubeMillimeterToInternal(this double cubeMillimeter)
        {
            return UnitUtils.ConvertToInternalUnits(cubeMillimeter, UnitTypeId.CubicMillimeters);
        }

        /// <summary>
        /// 去除末尾（结果为tail的整数倍）
        /// </summary>
        /// <example value="11.cutTail(5.0) -> 10.0" />
        /// <example value="11.cutTail(0.05) -> 11.0" />
        public static double CutTail(this double value, double tail)
        {
            // A zero tail would make % return NaN, so the value is kept as is.
            if (Math.Abs(tail) < double.Epsilon)
            {
                return value;
            }

            // Truncates toward zero: 11 with tail 5 gives 10, and -11 with tail 5 gives -10
            // because % keeps the sign of value.
            return value - (value % tail);
        }

        /// <summary>
        /// Degree to rad
        /// </summary>
        /// <param name="deg">number counted by degree.</param>
        /// <returns></returns>
        public static double DegToRad(this double deg)
        {
            return deg * Math.PI / 180;
        }

        /// <summary>
        /// Get the symbol of a Real number.
        /// </summary>
        /// <param name="doubleNumber"></param>
        /// <returns></returns>
        public static double GetSymbol(this double doubleNumber)
        {
            // Values within 1e-6 of zero count as zero, so 1e-7 gives 0.
            if (doubleNumber.IsEqualTo(0))
            {
                return 0;
            }

            return doubleNumber > 0 ? 1 : -1;
        }

        /// <summary>
        /// Revit内部单位data转化为毫米
        /// </summary>
        /// <param name="value">目标长度. 单位 英尺</param>
        /// <returns>转换长度. 单位 毫米</returns>
        public static double InternalToMillimeter(this double value)
        {
            return UnitUtils.ConvertFromInternalUnits(value, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// 判断两个Double类型的值是否相等
        /// </summary>
        /// <param name="doubleNumber"></param>
        /// <param name="another"></param>
        /// <returns></returns>
        public static bool IsEqualTo(this double doubleNumber, double another)
        {
            // Fixed absolute tolerance of 1e-6, which is too coarse for very small magnitudes and
            // too strict for very large ones.
            return Math.Abs(doubleNumber - another) < Constants.Tolerance;
        }

        /// <summary>
        /// 毫米值转化为Revit内部单位值
        /// </summary>
        /// <param name="millimeter">毫米值</param>
        /// <returns>Revit内部单位值</returns>
        public static double MillimeterToInternal(this double millimeter)
        {
            // Internal length is feet: 304.8 mm gives 1.0.
            return UnitUtils.ConvertToInternalUnits(millimeter, UnitTypeId.Millimeters);
        }

        /// <summary>
        /// Rad to degree
        /// </summary>
        /// <param name="rad">number counted by rad.</param>
        /// <returns></returns>
        public static double RadToDeg(this double rad)
        {
            return rad * 180 / Math.PI;
        }

        /// <summary>
        /// 将数字类型的值四舍五入为小数点后指定位数的数
        /// </summary>
        /// <param name="doubleNumber"></param>
        /// <param name="digits"></param>
        /// <returns></returns>
        public static double Round(this double doubleNumber, int digits)
        {
            // Math.Round defaults to banker's rounding, so 2.5 with 0 digits gives 2.
            return Math.Round(doubleNumber, digits);
        }

        /// <summary>
        /// 平方毫米转化为Revit内部单位平方
        /// </summary>
        /// <param name="squareMillimeter">目标单位. 单位 平方毫米</param>
        /// <returns></returns>
        public static double SquareMillimeterToInternal(this double squareMillimeter)
        {
            // Internal area is square feet: 92903.04 mm² gives 1.0.
            return UnitUtils.ConvertToInternalUnits(squareMillimeter, UnitTypeId.SquareMillimeters);
        }
    }
}
