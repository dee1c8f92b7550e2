/*
 * Maps each SelectionMode to its Chinese display label: Single becomes click-select (点选) and
 * Multiple becomes box-select (框选).
 */
using System;

namespace Braletor.Galrovio.Revit.Enums
{
    public static class SelectionModeExtension
    {
        public static string AsString(this SelectionMode selectionMode)
        {
            switch (selectionMode)
            {
                case SelectionMode.Single:
                    return "点选";
                case SelectionMode.Multiple:
                    return "框选";
                default:
                    // Any other value, such as an undefined integer cast to the enum, throws
                    // instead of returning a label.
                    throw new ArgumentOutOfRangeException(nameof(selectionMode), selectionMode, null);
            }
        }
    }
}
