/*
 * Shared numeric constants; Tolerance is the default threshold of
 * XYZExtensions.IsPerpendicularWith.
 */
namespace Braletor.Galrovio.Revit.Entities
{
    public class Constants
    {
        public const double Tolerance = 1e-6;
        public const double DistinctDistance = 0.01;
        public const double MaxSlope = 1.0;
    }
}
