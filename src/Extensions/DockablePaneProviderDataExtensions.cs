/*
 * Sets VisibleByDefault on dockable pane provider data, doing nothing when the data is null.
 */
using Autodesk.Revit.UI;

namespace Braletor.Galrovio.Revit.Extensions
{
    /// <summary>
    /// 为<see cref="DockablePaneProviderData"/>增加的扩展方法集合
    /// </summary>
    public static class DockablePaneProviderDataExtensions
    {
        /// <summary>
        /// 设置是否默认可见
        /// </summary>
        /// <param name="data"></param>
        /// <param name="visibleByDefault"></param>
        public static void SetVisibleByDefault(this DockablePaneProviderData data, bool visibleByDefault)
        {
            // A null guard lets callers pass optional provider data without checking it first.
            if (data == null)
            {
                return;
            }

            data.VisibleByDefault = visibleByDefault;
        }
    }
}
