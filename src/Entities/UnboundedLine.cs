/*
 * Represents a line as two unbounded Revit lines through its origin, one along its direction and
 * one along the opposite direction.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Entities
{
    public class UnboundedLine
    {
        #region Properties

        private Line Line1 { get; }

        private Line Line2 { get; }

        #endregion

        #region Constructors

        private UnboundedLine(Line line)
        {
            var origin = line.Origin;
            var direction = line.Direction;
            Line1 = Line.CreateUnbound(origin, direction);
            Line2 = Line.CreateUnbound(origin, -direction);
        }
        #endregion
    }
}
