/*
 * Extends the element snapshot with a curve's level, its end points and their heights above that
 * level, all read during Init.
 */
using Autodesk.Revit.DB;

namespace Braletor.Galrovio.Revit.Entities
{
    public class MEPCurveInfo<T> : ElementInfo<T> where T : MEPCurve
    {
        #region Constructors

        public MEPCurveInfo(Document document, ElementId id) : base(document, id) { }

        #endregion

        #region Properties

        public double? EndOffset { get; private set; }

        public XYZ EndPoint { get; private set; }

        public Level Level { get; private set; }

        public double? StartOffset { get; private set; }

        public XYZ StartPoint { get; private set; }

        #endregion

        #region Methods

        public override void Init()
        {
            base.Init();

            Level = Document.GetElement(Element.LevelId) as Level;

            if (Element.Location is LocationCurve curve)
            {
                StartPoint = curve.Curve.GetEndPoint(0);
                EndPoint = curve.Curve.GetEndPoint(1);

                // Offsets are end-point Z minus level elevation, so Z 12.5 over a level at 10
                // gives 2.5. With no level both stay null, and a location that is not a curve
                // leaves points and offsets null.
                StartOffset = StartPoint.Z - Level?.Elevation;
                EndOffset = EndPoint.Z - Level?.Elevation;
            }
        }

        #endregion
    }
}
