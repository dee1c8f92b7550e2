using Autodesk.Revit.UI;

namespace Braletor.Galrovio.Revit.Extensions
{
    /// <summary>
    /// 为<see cref="DockablePaneState"/>增加的扩展方法集合
    /// </summary>
    public static class DockablePaneStateExtensions
    {
        /// <summary>
        /// 设置最小宽度
        /// </summary>
        /// <param name="state"></param>
        /// <param name="minWidth"></param>
        public static void SetMinWidth(this DockablePaneState state, int minWidth)
        {
            // A null state is ignored, so callers may chain without checking.
            if (state == null)
            {
                return;
            }

            state.MinimumWidth = minWidth;
        }

        /// <summary>
        /// 设置最小高度
        /// </summary>
        /// <param name="state"></param>
        /// <param name="minHeight"></param>
        public static void SetMinHeight(this DockablePaneState state, int minHeight)
        {
            // Same null handling as SetMinWidth.
            if (state == null)
            {
                return;
            }

            state.MinimumHeight = minHeight;
        }
    }
}
