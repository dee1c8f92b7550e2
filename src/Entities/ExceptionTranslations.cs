/*
 * User-facing Chinese messages, one per error condition. They are held as string constants so they
 * can be passed where compile-time constants are required, such as the translation argument of
 * TaskDialogTranslationExceptionHandlerAttribute, which shows that text to the user in place of
 * the exception.
 */
namespace Braletor.Galrovio.Revit.Entities
{
    public class ExceptionTranslations
    {
        public const string ElbowFittingFailedExceptionTranslation = "无法创建弯头连接，请调整连接点或者管道之间的间隔，然后重试";
        public const string CurveLengthTooSmallExceptionTranslation = "出现过短管线，请调整管线长度、位置或重新设置参数，然后重试";
        public const string ReservedSpaceOutOfCurveExceptionTranslation = "打断距离超出管线";
        public const string FailToGetElbowExceptionTranslation = "没有找到合适的弯头";
        public const string FailToGetTeeExceptionTranslation = "没有找到合适的三通";
        public const string RingDetectedExceptionTranslation = "存在闭合环路，请修改后重试";
        public const string RollingOnRingNotSupportExceptionTranslation = "闭合环路上暂不支持弯翻";
        public const string CurvesTypeInconsistentExceptionTranslation = "管线必须是相同类型";
        public const string NotImplementationConnectionExceptionTranslation = "管道无法完成连接";
        /// <summary>
        /// Same text as the constant above, so both conditions show one identical message to the
        /// user.
        /// </summary>
        public const string ConnectionNotSupportedExceptionTranslation = "管道无法完成连接";
        public const string ViewNotSupportedExceptionTranslation = "当前视图不支持此操作";
        public const string OutOfRevitDesignLimitsExceptionTranslation = "超出Revit空间范围";
        public const string CurveLengthNotEnoughExceptionTranslation = "管线长度不足，请调整管线长度、位置，或重新设置参数，然后重试";
        public const string ZeroRollingOffsetExceptionTranslation = "起翻高度为0";
        /// <summary>
        /// The four default-fitting messages differ only in the fitting they name: elbow, tee,
        /// cross and transition.
        /// </summary>
        public const string DefaultElbowNotSetExceptionTranslation = "没有设置默认弯头,无法完成连接";
        public const string DefaultTeeNotSetExceptionTranslation = "没有设置默认三通,无法完成连接";
        public const string DefaultCrossNotSetExceptionTranslation = "没有设置默认四通,无法完成连接";
        public const string DefaultTransitionNotSetExceptionTranslation = "没有设置默认变径管,无法完成连接";
    }
}
