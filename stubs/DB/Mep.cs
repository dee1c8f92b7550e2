// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB.Structure;

namespace Autodesk.Revit.DB
{
    public enum ConnectorProfileType { Invalid = -1, Round = 0, Rectangular = 1, Oval = 2 }

    public enum Domain { DomainHvac, DomainPiping, DomainCableTrayConduit }

    public enum ConnectorType { End = 1, Curve = 2, CableTrayConduit = 128 }

    public enum JunctionType { Tee, Tap }

    public enum RoutingPreferenceRuleGroupType { Elbows, Junctions, Crosses, Transitions, Unions }

    public enum RoutingPreferenceErrorLevel { None }

    public class RoutingCondition
    {
        public RoutingCondition(double nominalDiameter) { }
    }

    public class RoutingConditions
    {
        private readonly List<RoutingCondition> _conditions = new List<RoutingCondition>();

        public RoutingConditions(RoutingPreferenceErrorLevel errorLevel) { }

        public void AppendCondition(RoutingCondition condition) => _conditions.Add(condition);
    }

    public class RoutingPreferenceRule
    {
        public RoutingPreferenceRule(ElementId mepPartId, string description) => MEPPartId = mepPartId;

        internal ElementId MEPPartId { get; }
    }

    /// <summary>The fittings a curve type prefers, by group, first rule first.</summary>
    public class RoutingPreferenceManager
    {
        private readonly Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>> _rules = new Dictionary<RoutingPreferenceRuleGroupType, List<RoutingPreferenceRule>>();

        public void AddRule(RoutingPreferenceRuleGroupType groupType, RoutingPreferenceRule rule)
        {
            if (!_rules.TryGetValue(groupType, out var rules))
            {
                _rules[groupType] = rules = new List<RoutingPreferenceRule>();
            }

            rules.Add(rule);
        }

        /// <summary>
        /// The conditions are ignored here and the first rule added to the group always wins,
        /// unlike Revit, which picks the rule whose size criteria match the given routing
        /// conditions; an empty or missing group gives InvalidElementId.
        /// </summary>
        public ElementId GetMEPPartId(RoutingPreferenceRuleGroupType groupType, RoutingConditions conditions)
        {
            return _rules.TryGetValue(groupType, out var rules) && rules.Count > 0 ? rules[0].MEPPartId : ElementId.InvalidElementId;
        }
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> _items;

        internal ConnectorSet(IEnumerable<Connector> items) => _items = items.ToList();

        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public class ConnectorManager
    {
        internal readonly List<Connector> Items = new List<Connector>();

        public ConnectorSet Connectors => new ConnectorSet(Items);
    }

    public class MEPModel
    {
        internal MEPModel(ConnectorManager manager) => ConnectorManager = manager;

        public ConnectorManager ConnectorManager { get; }
    }

    /// <summary>
    /// A connector of a curve end, of a point on a curve, or of a fitting. Its place follows its
    /// owner; a curve end's size is its curve's.
    /// </summary>
    public class Connector
    {
        private readonly List<Connector> _refs = new List<Connector>();
        private readonly Func<Transform> _frame;
        private readonly MEPCurve _curve;
        private readonly ConnectorProfileType _shape;
        private double _radius;
        private double _width;
        private double _height;

        internal Connector(Element owner, ConnectorManager manager, ConnectorType type, Domain domain, ConnectorProfileType shape, Func<Transform> frame)
        {
            Owner = owner;
            Id = manager.Items.Count;
            ConnectorType = type;
            Domain = domain;
            _shape = shape;
            _frame = frame;
            _curve = type == ConnectorType.End ? owner as MEPCurve : null;
            manager.Items.Add(this);
            owner.Document.Record(() => manager.Items.Remove(this));
        }

        public int Id { get; }
        public Element Owner { get; }
        public ConnectorType ConnectorType { get; }
        public Domain Domain { get; }
        public ConnectorProfileType Shape => _curve?.ProfileShape ?? _shape;
        public Transform CoordinateSystem => _frame();
        public XYZ Origin => _frame().Origin;
        public bool IsConnected => _refs.Count > 0;
        public ConnectorSet AllRefs => new ConnectorSet(_refs);

        public double Radius
        {
            get => _curve != null ? _curve.Diameter / 2 : _radius;
            set => Size(value, _width, _height);
        }

        public double Width
        {
            get => _curve?.Width ?? _width;
            set => Size(_radius, value, _height);
        }

        public double Height
        {
            get => _curve?.Height ?? _height;
            set => Size(_radius, _width, value);
        }

        private void Size(double radius, double width, double height)
        {
            var old = new[] { _radius, _width, _height };
            Owner.Document.Record(() => (_radius, _width, _height) = (old[0], old[1], old[2]));
            (_radius, _width, _height) = (radius, width, height);
        }

        public void ConnectTo(Connector other)
        {
            if (!Owner.IsValidObject || !other.Owner.IsValidObject || other == this)
            {
                throw new Exceptions.InvalidOperationException("The connectors can't be connected.");
            }

            if (!_refs.Contains(other))
            {
                _refs.Add(other);
                other._refs.Add(this);
                Owner.Document.Record(() => DisconnectFrom(other));
            }
        }

        public void DisconnectFrom(Connector other)
        {
            if (!_refs.Contains(other))
            {
                throw new Exceptions.InvalidOperationException("The connectors are not connected.");
            }

            _refs.Remove(other);
            other._refs.Remove(this);
            Owner.Document.Record(() => ConnectTo(other));
        }

        internal void DisconnectAll() => _refs.ToList().ForEach(DisconnectFrom);

        internal void CopySize(Connector source) => Size(source.Radius, source.Width, source.Height);

        /// <summary>A frame at the point whose BasisZ is the given direction.</summary>
        internal static Transform Frame(XYZ origin, XYZ direction)
        {
            var z = direction.Normalize();
            var helper = Math.Abs(z.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX;
            var x = helper.CrossProduct(z).Normalize();
            var frame = Transform.Identity;
            frame.Origin = origin;
            frame.BasisX = x;
            frame.BasisY = z.CrossProduct(x);
            frame.BasisZ = z;
            return frame;
        }
    }

    public class MEPSize
    {
        /// <summary>
        /// This stub keeps only the nominal and outer diameters and drops the inner diameter and
        /// both usage flags, which Revit's MEPSize exposes as properties.
        /// </summary>
        public MEPSize(double nominalDiameter, double innerDiameter, double outerDiameter, bool usedInSizeLists, bool usedInSizing)
        {
            NominalDiameter = nominalDiameter;
            OuterDiameter = outerDiameter;
        }

        public double NominalDiameter { get; }
        public double OuterDiameter { get; }
    }

    /// <summary>A pipe segment: the sizes it comes in.</summary>
    public class Segment : Element
    {
        private readonly List<MEPSize> _sizes;

        public Segment(Document document, IEnumerable<MEPSize> sizes) : base(document, BuiltInCategory.INVALID) => _sizes = sizes.ToList();

        public ICollection<MEPSize> GetSizes() => _sizes.ToList();
    }

    /// <summary>A curve type with its default fittings: an elbow, a tee, a cross and a transition.</summary>
    public abstract class MEPCurveType : ElementType
    {
        internal MEPCurveType(Document document, BuiltInCategory category, string name, BuiltInCategory fittingCategory, Domain domain, ConnectorProfileType shape, bool hasRoutingPreferences)
            : base(document, category, name)
        {
            Shape = shape;
            RoutingPreferenceManager = hasRoutingPreferences ? new RoutingPreferenceManager() : null;
            FamilySymbol Fitting(string kind, params XYZ[] directions)
            {
                var symbol = new Family(document, $"{kind} - {name}", fittingCategory).AddSymbol("Standard");
                symbol.Activate();
                foreach (var direction in directions)
                {
                    symbol.AddConnector(direction * 0.5, direction, domain, shape);
                }

                return symbol;
            }

            Elbow = Fitting("Elbow", XYZ.BasisX, XYZ.BasisY);
            Tee = Fitting("Tee", -XYZ.BasisX, XYZ.BasisX, XYZ.BasisY);
            Cross = Fitting("Cross", -XYZ.BasisX, XYZ.BasisX, -XYZ.BasisY, XYZ.BasisY);
            Transition = Fitting("Transition", -XYZ.BasisX, XYZ.BasisX);
        }

        /// <summary>The profile of the curves of this type.</summary>
        internal ConnectorProfileType Shape { get; }

        public FamilySymbol Elbow { get; set; }
        public FamilySymbol Tee { get; set; }
        public FamilySymbol Tap { get; set; }
        public FamilySymbol Cross { get; set; }
        public FamilySymbol Transition { get; set; }
        /// <summary>
        /// Union and MultiShapeTransition are never assigned in this stub, so they stay null, while
        /// Revit lets a curve type set its union and multi-shape transition fittings.
        /// </summary>
        public FamilySymbol Union { get; }
        public FamilySymbol MultiShapeTransition { get; }
        public JunctionType PreferredJunctionType { get; set; } = JunctionType.Tee;
        public RoutingPreferenceManager RoutingPreferenceManager { get; }
    }

    public abstract class MEPCurve : Element
    {
        internal MEPCurve(Document document, BuiltInCategory category, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, category)
        {
            TypeId = type.Id;
            LevelId = document.DefaultLevel.Id;
            Location = new LocationCurve(document, curve);
            Diameter = diameter;
            Width = width;
            Height = height;
            ConnectorManager = new ConnectorManager();
            for (var index = 0; index < 2; index++)
            {
                var end = index;
                new Connector(this, ConnectorManager, ConnectorType.End, ConnectorDomain, ConnectorProfileType.Invalid, () =>
                {
                    var raw = ((LocationCurve)Location).Raw;
                    var direction = (raw.GetEndPoint(1) - raw.GetEndPoint(0)).Normalize();
                    return Connector.Frame(raw.GetEndPoint(end), end == 0 ? -direction : direction);
                });
            }
        }

        public ConnectorManager ConnectorManager { get; }

        public Level ReferenceLevel => Document.GetElement(LevelId) as Level;

        public double Diameter { get; internal set; }
        public double Width { get; internal set; }
        public double Height { get; internal set; }

        internal virtual ConnectorProfileType ProfileShape => ConnectorProfileType.Round;

        internal abstract Domain ConnectorDomain { get; }

        internal static T Create<T>(Document document, MEPCurveType type, XYZ start, XYZ end, double diameter, double width, double height) where T : MEPCurve
        {
            return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { document, type, Line.CreateBound(start, end), diameter, width, height }, null);
        }

        /// <summary>A copy with the same type and size, its connectors free.</summary>
        internal override Element CopyTo(XYZ translation)
        {
            var copy = (MEPCurve)Activator.CreateInstance(GetType(), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { Document, (MEPCurveType)Document.GetElement(TypeId), ((LocationCurve)Location).Raw.CreateTransformed(Transform.CreateTranslation(translation)), Diameter, Width, Height }, null);
            copy.LevelId = LevelId;
            return copy;
        }

        internal override void Moved(Transform transform)
        {
            var location = (LocationCurve)Location;
            location.Curve = location.Raw.CreateTransformed(transform);
        }

        internal override void Deleting() => ConnectorManager.Items.ForEach(c => c.DisconnectAll());

        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var raw = ((LocationCurve)Location).Raw;
            var half = new XYZ(1, 1, 1) * (Math.Max(Diameter, Math.Max(Width, Height)) / 2);
            var p = raw.GetEndPoint(0);
            var q = raw.GetEndPoint(1);
            var min = new XYZ(Math.Min(p.X, q.X), Math.Min(p.Y, q.Y), Math.Min(p.Z, q.Z));
            var max = new XYZ(Math.Max(p.X, q.X), Math.Max(p.Y, q.Y), Math.Max(p.Z, q.Z));
            return new BoundingBoxXYZ { Min = min - half, Max = max + half };
        }
    }

    public class Family : Element
    {
        private readonly List<FamilySymbol> _symbols = new List<FamilySymbol>();

        /// <summary>A family of the given category with no types yet.</summary>
        public Family(Document document, string name, BuiltInCategory category) : base(document, BuiltInCategory.INVALID)
        {
            Name = name;
            FamilyCategory = document.Category(category);
        }

        public Category FamilyCategory { get; }

        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(_symbols.Where(s => s.IsValidObject).Select(s => s.Id));

        /// <summary>A new, inactive type of this family.</summary>
        public FamilySymbol AddSymbol(string name)
        {
            var symbol = new FamilySymbol(this, name);
            _symbols.Add(symbol);
            return symbol;
        }
    }

    internal class ConnectorLayout
    {
        public XYZ Origin;
        public XYZ Direction;
        public Domain Domain;
        public ConnectorProfileType Shape;
    }

    /// <summary>A family type; a fitting's type lays out its connectors in the family's own coordinates.</summary>
    public class FamilySymbol : ElementType
    {
        internal readonly List<ConnectorLayout> Layout = new List<ConnectorLayout>();

        internal FamilySymbol(Family family, string name)
            : base(family.Document, (BuiltInCategory)family.FamilyCategory.Id.IntegerValue, name)
        {
            Family = family;
        }

        internal Family Family { get; }
        public string FamilyName => Family.Name;
        public bool IsActive { get; private set; }

        public void Activate()
        {
            var was = IsActive;
            Document.Record(() => IsActive = was);
            IsActive = true;
        }

        public void AddConnector(XYZ origin, XYZ direction, Domain domain, ConnectorProfileType shape)
        {
            Layout.Add(new ConnectorLayout { Origin = origin, Direction = direction.Normalize(), Domain = domain, Shape = shape });
        }
    }

    public class Instance : Element
    {
        internal Instance(Document document, BuiltInCategory category) : base(document, category) { }

        private Transform _placement = Transform.Identity;

        internal Transform Placement
        {
            get => _placement;
            set
            {
                var old = _placement;
                Document.Record(() => _placement = old);
                _placement = value;
            }
        }

        public Transform GetTotalTransform() => new Transform(Placement);
    }

    /// <summary>A placed family type: its connectors follow where it stands and how it is turned.</summary>
    public class FamilyInstance : Instance
    {
        internal FamilyInstance(Document document, FamilySymbol symbol, XYZ point, Curve curve, Level level, bool withLayout)
            : base(document, (BuiltInCategory)symbol.Category.Id.IntegerValue)
        {
            Symbol = symbol;
            TypeId = symbol.Id;
            LevelId = level?.Id ?? ElementId.InvalidElementId;
            Placement = Transform.CreateTranslation(point);
            if (curve != null)
            {
                Location = new LocationCurve(document, curve);
            }
            else
            {
                Location = new LocationPoint { Getter = () => Placement.Origin };
            }

            if (level != null)
            {
                AddParameter(BuiltInParameter.INSTANCE_ELEVATION_PARAM, StorageType.Double).Set(point.Z - level.ProjectElevation);
            }

            MEPModel = new MEPModel(new ConnectorManager());
            if (withLayout)
            {
                symbol.Layout.ForEach(l =>
                {
                    var connector = AddConnector(l.Origin, l.Direction, l.Domain, l.Shape);
                    // Every placed fitting's connectors get a fixed size here: radius 0.25, width
                    // and height 0.5. In Revit, a connector's size comes from the family's own
                    // parameters.
                    connector.Radius = 0.25;
                    connector.Width = connector.Height = 0.5;
                });
            }
        }

        public FamilySymbol Symbol { get; }
        public MEPModel MEPModel { get; }

        /// <summary>A connector at the local point, facing the local direction.</summary>
        internal Connector AddConnector(XYZ origin, XYZ direction, Domain domain, ConnectorProfileType shape)
        {
            return new Connector(this, MEPModel.ConnectorManager, ConnectorType.End, domain, shape,
                () => Connector.Frame(Placement.OfPoint(origin), Placement.OfVector(direction)));
        }

        internal override void Moved(Transform transform)
        {
            Placement = transform.Multiply(Placement);
            if (Location is LocationCurve location)
            {
                location.Curve = location.Raw.CreateTransformed(transform);
            }
        }

        internal override void Deleting() => MEPModel.ConnectorManager.Items.ForEach(c => c.DisconnectAll());

        public override BoundingBoxXYZ get_BoundingBox(View view)
        {
            var points = MEPModel.ConnectorManager.Items.Select(c => c.Origin).Concat(new[] { Placement.Origin }).ToList();
            var half = new XYZ(0.25, 0.25, 0.25);
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)) - half,
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z)) + half,
            };
        }

        public override GeometryElement get_Geometry(Options options) => new GeometryElement(new GeometryInstance(base.get_Geometry(options)));
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { NonStructural, Beam }
}
