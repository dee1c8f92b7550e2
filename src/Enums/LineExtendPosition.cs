/*
 * Selects which end of a line an extension applies to: start, end or both.
 */
namespace Braletor.Galrovio.Revit.Enums
{
    public enum LineExtendPosition
    {
        Start,

        End,

        Both,
    }
}
