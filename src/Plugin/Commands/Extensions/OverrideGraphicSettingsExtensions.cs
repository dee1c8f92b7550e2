/*
 * Extends OverrideGraphicSettings with a copy helper and two setters. The setters apply one color,
 * or one fill pattern, to both the background and the foreground surface pattern. Each setter
 * returns the settings object from the Revit calls, so calls can be chained, as the highlight code
 * in RevitSelectionUtils does.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Plugin.Commands.Extensions
{
    public static class OverrideGraphicSettingsExtensions
    {
        /// <summary>
        /// Null in gives null out; otherwise a new settings object is built from the given one, and
        /// later changes go to that copy.
        /// </summary>
        public static OverrideGraphicSettings Duplicate(this OverrideGraphicSettings overrideGraphicSettings)
        {
            if (overrideGraphicSettings == null)
            {
                return null;
            }

            return new OverrideGraphicSettings(overrideGraphicSettings);
        }

        public static OverrideGraphicSettings SetFillColor(this OverrideGraphicSettings overrideGraphicSettings,
            Color color)
        {
            return overrideGraphicSettings.SetSurfaceBackgroundPatternColor(color)
                .SetSurfaceForegroundPatternColor(color);
        }

        public static OverrideGraphicSettings SetFillPatternId(this OverrideGraphicSettings overrideGraphicSettings,
            ElementId fillPatternId)
        {
            return overrideGraphicSettings.SetSurfaceBackgroundPatternId(fillPatternId)
                .SetSurfaceForegroundPatternId(fillPatternId);
        }
    }
}
