// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Color
    {
        /// <summary>
        /// The green value is dropped here and there is no Green property, unlike Revit's Color,
        /// which keeps all three channels.
        /// </summary>
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Blue { get; }
    }

    public class OverrideGraphicSettings
    {
        public OverrideGraphicSettings() { }

        public OverrideGraphicSettings(OverrideGraphicSettings other)
        {
            Transparency = other.Transparency;
            SurfaceForegroundPatternColor = other.SurfaceForegroundPatternColor;
            SurfaceBackgroundPatternColor = other.SurfaceBackgroundPatternColor;
            SurfaceForegroundPatternId = other.SurfaceForegroundPatternId;
            SurfaceBackgroundPatternId = other.SurfaceBackgroundPatternId;
            ProjectionLineColor = other.ProjectionLineColor;
        }

        public int Transparency { get; private set; }
        public Color SurfaceForegroundPatternColor { get; private set; }
        public Color SurfaceBackgroundPatternColor { get; private set; }
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public ElementId SurfaceBackgroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color ProjectionLineColor { get; private set; }

        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { Transparency = transparency; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternColor(Color color) { SurfaceBackgroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        public OverrideGraphicSettings SetSurfaceBackgroundPatternId(ElementId id) { SurfaceBackgroundPatternId = id; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
    }

    /// <summary>A view keeps its elements' graphic overrides.</summary>
    public class View : Element
    {
        private readonly Dictionary<ElementId, OverrideGraphicSettings> _overrides = new Dictionary<ElementId, OverrideGraphicSettings>();

        public View(Document document) : base(document, BuiltInCategory.OST_Views) { }

        /// <summary>From the model toward the viewer.</summary>
        public XYZ ViewDirection { get; } = XYZ.BasisZ;

        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) =>
            _overrides.TryGetValue(elementId, out var settings) ? new OverrideGraphicSettings(settings) : new OverrideGraphicSettings();

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings)
        {
            var had = _overrides.TryGetValue(elementId, out var old);
            Document.Record(() =>
            {
                if (had) _overrides[elementId] = old;
                else _overrides.Remove(elementId);
            });
            _overrides[elementId] = new OverrideGraphicSettings(overrideGraphicSettings);
        }
    }

    public class View3D : View
    {
        public View3D(Document document) : base(document) { }

        public bool IsTemplate { get; set; }
    }

    public class FillPattern
    {
        internal FillPattern(bool isSolidFill) => IsSolidFill = isSolidFill;

        public bool IsSolidFill { get; }
    }

    public class FillPatternElement : Element
    {
        private readonly FillPattern _pattern;

        internal FillPatternElement(Document document, string name, bool isSolidFill) : base(document, BuiltInCategory.INVALID)
        {
            Name = name;
            _pattern = new FillPattern(isSolidFill);
        }

        public FillPattern GetFillPattern() => _pattern;
    }

    public abstract class ElementFilter
    {
        internal abstract bool Passes(Element element);

        internal static Outline OutlineOf(Element element)
        {
            var box = element.get_BoundingBox(null);
            return box == null ? null : new Outline(box.Min, box.Max);
        }
    }

    public class BoundingBoxIntersectsFilter : ElementFilter
    {
        private readonly Outline _outline;

        public BoundingBoxIntersectsFilter(Outline outline) => _outline = outline;

        internal override bool Passes(Element element) => OutlineOf(element)?.Intersects(_outline) == true;
    }

    public class BoundingBoxIsInsideFilter : ElementFilter
    {
        private readonly Outline _outline;

        public BoundingBoxIsInsideFilter(Outline outline) => _outline = outline;

        internal override bool Passes(Element element) => OutlineOf(element) is Outline box && _outline.Contains(box);
    }

    /// <summary>Elements whose geometry overlaps the element's with some volume.</summary>
    public class ElementIntersectsElementFilter : ElementFilter
    {
        private readonly Element _element;

        public ElementIntersectsElementFilter(Element element) => _element = element;

        /// <summary>
        /// Overlap is judged from the two bounding boxes here, unlike Revit, which tests the
        /// elements' actual solid geometry.
        /// </summary>
        internal override bool Passes(Element element) => element.Id != _element.Id && Overlap(OutlineOf(_element), OutlineOf(element));

        internal static bool Overlap(Outline a, Outline b)
        {
            if (a == null || b == null)
            {
                return false;
            }

            var min = new XYZ(Math.Max(a.MinimumPoint.X, b.MinimumPoint.X), Math.Max(a.MinimumPoint.Y, b.MinimumPoint.Y), Math.Max(a.MinimumPoint.Z, b.MinimumPoint.Z));
            var max = new XYZ(Math.Min(a.MaximumPoint.X, b.MaximumPoint.X), Math.Min(a.MaximumPoint.Y, b.MaximumPoint.Y), Math.Min(a.MaximumPoint.Z, b.MaximumPoint.Z));
            return max.X - min.X > XYZ.Tolerance && max.Y - min.Y > XYZ.Tolerance && max.Z - min.Z > XYZ.Tolerance;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> _elements;

        /// <summary>
        /// Here an unfiltered collector can be enumerated directly over every element, while Revit
        /// throws if a collector is iterated before any filter is applied.
        /// </summary>
        public FilteredElementCollector(Document document) => _elements = document.Elements;

        public FilteredElementCollector OfClass(Type type)
        {
            _elements = _elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WherePasses(ElementFilter filter)
        {
            _elements = _elements.Where(filter.Passes);
            return this;
        }

        public IList<Element> ToElements() => _elements.ToList();

        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Joins between elements: the first of each pair cuts the second.</summary>
    public static class JoinGeometryUtils
    {
        public static void JoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            if (AreElementsJoined(document, firstElement, secondElement))
            {
                throw new Exceptions.ArgumentException("The elements are already joined.");
            }

            // Elements whose bounding boxes overlap count as intersecting here even if their real
            // geometry doesn't touch, which Revit would reject.
            if (!ElementIntersectsElementFilter.Overlap(ElementFilter.OutlineOf(firstElement), ElementFilter.OutlineOf(secondElement)))
            {
                throw new Exceptions.ArgumentException("The elements are not intersecting.");
            }

            document.RecordJoins();
            document.Joins.Add(Tuple.Create(firstElement.Id, secondElement.Id));
        }

        public static void UnjoinGeometry(Document document, Element firstElement, Element secondElement)
        {
            var join = Join(document, firstElement, secondElement);
            document.RecordJoins();
            document.Joins.Remove(join);
        }

        public static bool AreElementsJoined(Document document, Element firstElement, Element secondElement) =>
            document.Joins.Any(j => (j.Item1 == firstElement.Id && j.Item2 == secondElement.Id) || (j.Item1 == secondElement.Id && j.Item2 == firstElement.Id));

        public static ICollection<ElementId> GetJoinedElements(Document document, Element element) =>
            document.Joins.Where(j => j.Item1 == element.Id).Select(j => j.Item2)
                .Concat(document.Joins.Where(j => j.Item2 == element.Id).Select(j => j.Item1)).ToList();

        public static bool IsCuttingElementInJoin(Document document, Element firstElement, Element secondElement) =>
            Join(document, firstElement, secondElement).Item1 == firstElement.Id;

        public static void SwitchJoinOrder(Document document, Element firstElement, Element secondElement)
        {
            var join = Join(document, firstElement, secondElement);
            document.RecordJoins();
            document.Joins[document.Joins.IndexOf(join)] = Tuple.Create(join.Item2, join.Item1);
        }

        private static Tuple<ElementId, ElementId> Join(Document document, Element firstElement, Element secondElement) =>
            document.Joins.FirstOrDefault(j => (j.Item1 == firstElement.Id && j.Item2 == secondElement.Id) || (j.Item1 == secondElement.Id && j.Item2 == firstElement.Id))
            ?? throw new Exceptions.ArgumentException("The elements are not joined.");
    }

    public class SketchPlane : Element
    {
        private readonly Plane _plane;

        private SketchPlane(Document document, Plane plane) : base(document, BuiltInCategory.INVALID) => _plane = plane;

        public static SketchPlane Create(Document document, Plane plane) => new SketchPlane(document, plane);

        internal Plane GetPlane() => _plane;
    }

    public class ModelCurve : Element
    {
        internal ModelCurve(Document document, Curve curve) : base(document, BuiltInCategory.OST_Lines) => GeometryCurve = curve.Copy();

        public Curve GeometryCurve { get; }
    }

    public class TextNoteType : ElementType
    {
        internal TextNoteType(Document document, string name) : base(document, BuiltInCategory.INVALID, name) { }

        internal override ElementType NewOfSameKind(string name) => new TextNoteType(Document, name);
    }

    public class TextNoteOptions
    {
        public TextNoteOptions(ElementId typeId) => TypeId = typeId;

        internal ElementId TypeId { get; }
    }

    public class TextNote : Element
    {
        private TextNote(Document document) : base(document, BuiltInCategory.OST_TextNotes) { }

        public string Text { get; private set; }

        public static TextNote Create(Document document, ElementId viewId, XYZ position, string text, TextNoteOptions options)
        {
            // The view and position are ignored here, so the note is not placed anywhere, unlike
            // Revit, which places the note in the given view at that point.
            return new TextNote(document) { Text = text, TypeId = options.TypeId };
        }
    }

    /// <summary>A linked model placed in the host by a transform.</summary>
    public class RevitLinkInstance : Instance
    {
        private readonly Document _linkDocument;

        private RevitLinkInstance(Document document, Document linkDocument, Transform transform) : base(document, BuiltInCategory.OST_RvtLinks)
        {
            _linkDocument = linkDocument;
            Placement = transform;
        }

        public static RevitLinkInstance Create(Document document, Document linkDocument, Transform transform) => new RevitLinkInstance(document, linkDocument, transform);

        public Document GetLinkDocument() => _linkDocument;
    }

    public class Reference
    {
        public Reference(Element element) => ElementId = element.Id;

        public ElementId ElementId { get; }
        public XYZ GlobalPoint { get; internal set; }
    }

    public class ReferenceWithContext
    {
        private readonly Reference _reference;

        internal ReferenceWithContext(Reference reference, double proximity)
        {
            _reference = reference;
            Proximity = proximity;
        }

        /// <summary>
        /// Proximity is internal in this stub, while Revit's ReferenceWithContext exposes it
        /// publicly.
        /// </summary>
        internal double Proximity { get; }

        public Reference GetReference() => _reference;
    }

    /// <summary>Casts a ray against the faces of the elements' geometry.</summary>
    public class ReferenceIntersector
    {
        private readonly View3D _view;

        public ReferenceIntersector(View3D view3D) => _view = view3D;

        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var ray = Line.CreateUnbound(origin, direction);
            var hits = new List<ReferenceWithContext>();
            foreach (var element in _view.Document.Elements)
            {
                var faces = element.get_Geometry(new Options())?.OfType<Solid>().SelectMany(s => s.Faces.OfType<Face>()) ?? Enumerable.Empty<Face>();
                foreach (var face in faces)
                {
                    if (face.Intersect(ray, out var results) == SetComparisonResult.Overlap)
                    {
                        var point = results.get_Item(0).XYZPoint;
                        var proximity = (point - origin).DotProduct(ray.Direction);
                        if (proximity >= -XYZ.Tolerance)
                        {
                            hits.Add(new ReferenceWithContext(new Reference(element) { GlobalPoint = point }, proximity));
                        }
                    }
                }
            }

            return hits.OrderBy(h => h.Proximity).ToList();
        }
    }
}
