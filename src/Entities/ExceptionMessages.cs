/*
 * Holds fixed message texts as public string constants. Because they are const, their values are
 * copied into any compiled code that uses them, so a change takes effect there only after that
 * code is rebuilt.
 */
namespace Braletor.Galrovio.Revit.Entities
{
    public class ExceptionMessages
    {
        public const string AngleTooSmallOrTooLargeForFittingToCreateExceptionMessage =
            "Fitting cannot be created between the input connectors because the angle between them is too small or too large.";

        /// <summary>
        /// The embedded \r\n and the trailing parameter name are part of the text, in the layout
        /// .NET argument exceptions use, so any exact comparison with it must match them as well.
        /// </summary>
        public const string CurveLengthTooSmallForToleranceExceptionMessage =
            "Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).\r\nParameter name: endpoints";

        /// <summary>
        /// The two trailing spaces belong to the constant; trimming them changes what the text
        /// equals.
        /// </summary>
        public const string CurveLengthTooSmallForToleranceExceptionMessage2 =
            "New parameterization made the curve length too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).  ";

        public const string ReservedSpaceOutOfCurveExceptionMessage = "The reserved space is out of the curve.";

        public const string RingDetectedExceptionMessage = "Ring detected!";

        public const string CurvesTypeInconsistentException = "Two curves must be the same type";

        public const string FailToGetElbowExceptionMessage = "Fail to get a valid elbow";

        public const string FailToGetTeeExceptionMessage = "Fail to get a valid tee";

        public const string NotImplementationConnectionExceptionMessage = "No connector is found for the given context";

        public const string ConnectionNotSupportedExceptionMessage = "Connection between the two curves is not supported";

        public const string ViewNotSupportedExceptionMessage = "The active view is non-graphical and does not support capture of the focus for pick operations.";

        /// <summary>
        /// Unlike the others, this text is not in English, so it can only equal a message produced
        /// in the same language.
        /// </summary>
        public const string KeysRepeatedExceptionMessage = "已添加了具有相同键的项。";

        public const string JointOutOfCurveExceptionMessage = "Joint out of Curve.";

        public const string ZeroRollingOffsetExceptionMessage = "RollingOffset is zero.";

        public const string FailedToInsertElbowExceptionMessage = "failed to insert elbow.";

        public const string OutOfRevitDesignLimitsExceptionMessage = "The input point lies outside of Revit design limits.\r\nParameter name: origin";
    }
}
