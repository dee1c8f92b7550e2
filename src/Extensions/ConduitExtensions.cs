/*
 * Reads a conduit's outer diameter from the built-in outer-diameter parameter. It falls back to
 * the Diameter property when that parameter is missing, has no value or is not stored as a double.
 * A null conduit yields 0.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class ConduitExtensions
    {
        /// <summary>
        /// 获取线管外直径
        /// </summary>
        /// <param name="conduit">线管</param>
        /// <returns>线管外直径</returns>
        public static double GetOuterDiameter(this Conduit conduit)
        {
            if (conduit == null)
            {
                return 0;
            }

            var parameter = conduit.get_Parameter(BuiltInParameter.RBS_CONDUIT_OUTER_DIAM_PARAM);
            if (parameter != null && parameter.HasValue &&
                parameter.StorageType is StorageType.Double)
            {
                return parameter.AsDouble();
            }

            return conduit.Diameter;
        }
    }
}
