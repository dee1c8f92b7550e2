// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public enum StorageType { Double, ElementId }

    public enum CategoryType { Model, Annotation }

    public enum BuiltInParameter
    {
        INVALID = -1,
        INSTANCE_ELEVATION_PARAM = -1001360,
        RBS_CONDUIT_OUTER_DIAM_PARAM = -1140103,
        RBS_PIPE_OUTER_DIAMETER = -1140152,
        RBS_PIPE_SEGMENT_PARAM = -1140227,
        RBS_REFERENCE_INSULATION_THICKNESS = -1140220,
        TEXT_SIZE = -1005100,
        TEXT_WIDTH_SCALE = -1005107,
    }

    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_Ceilings = -2000038,
        OST_Roofs = -2000035,
        OST_RoofSoffit = -2000156,
        OST_StructuralFraming = -2001320,
        OST_GenericModel = -2000151,
        OST_Levels = -2000240,
        OST_Views = -2000279,
        OST_Lines = -2000051,
        OST_TextNotes = -2000300,
        OST_RvtLinks = -2001352,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_FlexPipeCurves = -2008050,
        OST_FlexDuctCurves = -2008020,
        OST_CableTray = -2008130,
        OST_CableTrayFitting = -2008126,
        OST_Conduit = -2008132,
        OST_ConduitFitting = -2008128,
    }

    public class ElementId
    {
        public ElementId(int id) => IntegerValue = id;

        internal ElementId(BuiltInCategory category) : this((int)category) { }

        public static ElementId InvalidElementId => new ElementId(-1);

        public int IntegerValue { get; }

        public override bool Equals(object obj) => obj is ElementId other && other.IntegerValue == IntegerValue;

        public override int GetHashCode() => IntegerValue;

        public static bool operator ==(ElementId a, ElementId b) => ReferenceEquals(a, b) || (!(a is null) && a.Equals(b));

        public static bool operator !=(ElementId a, ElementId b) => !(a == b);

        public override string ToString() => IntegerValue.ToString();
    }

    /// <summary>
    /// Nothing can be added to this stub's set, so it is always empty. Revit's ElementSet has
    /// members such as Insert, Erase and Size for filling and reading it.
    /// </summary>
    public class ElementSet : IEnumerable
    {
        private readonly List<Element> _items = new List<Element>();
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class Category
    {
        /// <summary>A category; the id of a built-in one is its BuiltInCategory value.</summary>
        public Category(ElementId id, CategoryType categoryType = CategoryType.Model, Category parent = null)
        {
            Id = id;
            CategoryType = categoryType;
            Parent = parent;
        }

        public ElementId Id { get; }
        public CategoryType CategoryType { get; }
        public Category Parent { get; }

        public static Category GetCategory(Document document, BuiltInCategory category) => document.Category(category);
    }

    public class Parameter
    {
        private object _value;

        /// <summary>A parameter with no value yet.</summary>
        internal Parameter(Document document, string name, StorageType storageType)
        {
            Document = document;
            Name = name;
            StorageType = storageType;
        }

        internal Document Document { get; }

        internal string Name { get; }
        public StorageType StorageType { get; }
        public bool HasValue => _value != null;

        public double AsDouble() => _value is double d ? d : 0;
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        public bool Set(double value) => Store(StorageType.Double, value);
        public bool Set(ElementId value) => Store(StorageType.ElementId, value);

        internal void CopyFrom(Parameter source) => _value = source._value;

        private bool Store(StorageType storageType, object value)
        {
            if (storageType != StorageType)
            {
                return false;
            }

            var old = _value;
            Document.Record(() => _value = old);
            _value = value;
            return true;
        }
    }

    public abstract class Location
    {
    }

    public class LocationPoint : Location
    {
        internal Func<XYZ> Getter;

        public XYZ Point => Getter();
    }

    /// <summary>A curve location; reading gives a copy, and setting moves the end connectors with it.</summary>
    public class LocationCurve : Location
    {
        private readonly Document _document;
        private Curve _curve;

        internal LocationCurve(Document document, Curve curve)
        {
            _document = document;
            _curve = curve.Copy();
        }

        public Curve Curve
        {
            get => _curve.Copy();
            set
            {
                var old = _curve;
                _document.Record(() => _curve = old);
                _curve = value.Copy();
            }
        }

        internal Curve Raw => _curve;
    }

    public class Element
    {
        private protected readonly Dictionary<string, Parameter> _parameters = new Dictionary<string, Parameter>();
        private protected readonly Dictionary<BuiltInParameter, Parameter> _builtInParameters = new Dictionary<BuiltInParameter, Parameter>();
        private readonly Dictionary<Guid, Entity> _entities = new Dictionary<Guid, Entity>();
        private string _name;

        /// <summary>Adds a plain element, with the given box as its geometry, to the document.</summary>
        public Element(Document document, BuiltInCategory category, XYZ min, XYZ max) : this(document, category)
        {
            Box = new BoundingBoxXYZ { Min = min, Max = max };
        }

        internal Element(Document document, BuiltInCategory category)
        {
            Document = document;
            Category = category == BuiltInCategory.INVALID ? null : document.Category(category);
            document.Add(this);
        }

        public ElementId Id { get; internal set; }
        public string UniqueId { get; internal set; }
        public Document Document { get; }
        public Category Category { get; }
        public Location Location { get; internal set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public bool IsValidObject { get; internal set; } = true;
        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        internal BoundingBoxXYZ Box { get; set; }

        public virtual string Name
        {
            get => _name ?? string.Empty;
            internal set => _name = value;
        }

        public ElementId GetTypeId() => TypeId;

        /// <summary>Gives the element a built-in parameter of the given storage type.</summary>
        public Parameter AddParameter(BuiltInParameter parameterId, StorageType storageType, string name = null)
        {
            var parameter = new Parameter(Document, name ?? parameterId.ToString(), storageType);
            _builtInParameters[parameterId] = parameter;
            _parameters[parameter.Name] = parameter;
            return parameter;
        }

        public Parameter get_Parameter(BuiltInParameter parameterId) => _builtInParameters.TryGetValue(parameterId, out var p) ? p : null;

        public Parameter LookupParameter(string name) => _parameters.TryGetValue(name, out var p) ? p : null;

        /// <summary>
        /// The view is ignored here and the stored box is always returned. In Revit, a view gives
        /// the element's box as shown in that view, and a null view gives the model box.
        /// </summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            return Box == null ? null : new BoundingBoxXYZ { Min = Box.Min, Max = Box.Max, Transform = new Transform(Box.Transform) };
        }

        /// <summary>The box of the element's bounding box as one solid; null without a box.</summary>
        public virtual GeometryElement get_Geometry(Options options)
        {
            var box = get_BoundingBox(options?.View);
            return box == null ? null : new GeometryElement(new Solid(box.Min, box.Max));
        }

        public Entity GetEntity(Schema schema) => _entities.TryGetValue(schema.GUID, out var entity) ? new Entity(entity) : new Entity();

        public void SetEntity(Entity entity)
        {
            var guid = entity.Schema.GUID;
            var had = _entities.TryGetValue(guid, out var old);
            Document.Record(() =>
            {
                if (had) _entities[guid] = old;
                else _entities.Remove(guid);
            });
            _entities[guid] = new Entity(entity);
        }

        internal virtual void Moved(Transform transform)
        {
            if (Box != null)
            {
                var old = Box;
                Document.Record(() => Box = old);
                Box = new BoundingBoxXYZ { Min = transform.OfPoint(Box.Min), Max = transform.OfPoint(Box.Max) };
            }
        }

        internal virtual Element CopyTo(XYZ translation) => throw new Exceptions.InvalidOperationException("The element can't be copied.");

        internal virtual void Deleting()
        {
        }
    }

    public class Level : Element
    {
        internal Level(Document document, double elevation) : base(document, BuiltInCategory.OST_Levels)
        {
            Elevation = elevation;
        }

        public double Elevation { get; }

        /// <summary>
        /// This stub gives the same value as Elevation. In Revit, ProjectElevation is measured from
        /// the project base point, while Elevation is measured from the level's own elevation base,
        /// so the two can differ.
        /// </summary>
        public double ProjectElevation => Elevation;

        public static Level Create(Document document, double elevation) => new Level(document, elevation);
    }

    public class ElementType : Element
    {
        internal ElementType(Document document, BuiltInCategory category, string name) : base(document, category)
        {
            Name = name;
        }

        /// <summary>A new type with this one's parameters and the given name.</summary>
        public ElementType Duplicate(string name)
        {
            var copy = NewOfSameKind(name);
            foreach (var pair in _builtInParameters)
            {
                var parameter = copy.AddParameter(pair.Key, pair.Value.StorageType, pair.Value.Name);
                parameter.CopyFrom(pair.Value);
            }

            return copy;
        }

        internal virtual ElementType NewOfSameKind(string name) => new ElementType(Document, Category == null ? BuiltInCategory.INVALID : (BuiltInCategory)Category.Id.IntegerValue, name);
    }

    public class ModelPath
    {
        internal ModelPath(string path) => Path = path;

        internal string Path { get; }
    }

    public class FilePath : ModelPath
    {
        public FilePath(string path) : base(path) { }
    }

    public enum DetachFromCentralOption { DetachAndDiscardWorksets }

    public class OpenOptions
    {
        public bool AllowOpeningLocalByWrongUser { get; set; }
        public DetachFromCentralOption DetachFromCentralOption { get; set; }
    }

    public class Rectangle
    {
        internal Rectangle(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }
}
