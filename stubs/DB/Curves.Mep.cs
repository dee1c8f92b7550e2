// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
// The Create methods build a model for tests and examples: each kind of curve takes the
// document's default type of its kind (and, for ducts, its profile).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType
    {
        internal PipeType(Document document, string name)
            : base(document, BuiltInCategory.OST_PipeCurves, name, BuiltInCategory.OST_PipeFitting, Domain.DomainPiping, ConnectorProfileType.Round, true) { }
    }

    internal class FlexPipeType : MEPCurveType
    {
        internal FlexPipeType(Document document, string name)
            : base(document, BuiltInCategory.OST_FlexPipeCurves, name, BuiltInCategory.OST_PipeFitting, Domain.DomainPiping, ConnectorProfileType.Round, false) { }
    }

    public class Pipe : MEPCurve
    {
        internal Pipe(Document document, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, BuiltInCategory.OST_PipeCurves, type, curve, diameter, width, height) { }

        internal override Domain ConnectorDomain => Domain.DomainPiping;

        /// <summary>
        /// Revit's Pipe.Create takes system type, pipe type and level ids and no size; this stub
        /// takes the diameter and sets no level.
        /// </summary>
        public static Pipe Create(Document document, XYZ start, XYZ end, double diameter) =>
            Create<Pipe>(document, document.CurveType(d => new PipeType(d, "Pipe")), start, end, diameter, diameter, diameter);
    }

    public class FlexPipe : MEPCurve
    {
        internal FlexPipe(Document document, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, BuiltInCategory.OST_FlexPipeCurves, type, curve, diameter, width, height) { }

        internal override Domain ConnectorDomain => Domain.DomainPiping;

        public static FlexPipe Create(Document document, XYZ start, XYZ end, double diameter) =>
            Create<FlexPipe>(document, document.CurveType(d => new FlexPipeType(d, "Flex Pipe")), start, end, diameter, diameter, diameter);
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    internal class DuctType : MEPCurveType
    {
        internal DuctType(Document document, string name, ConnectorProfileType shape)
            : base(document, BuiltInCategory.OST_DuctCurves, name, BuiltInCategory.OST_DuctFitting, Domain.DomainHvac, shape, true) { }
    }

    internal class FlexDuctType : MEPCurveType
    {
        internal FlexDuctType(Document document, string name, ConnectorProfileType shape)
            : base(document, BuiltInCategory.OST_FlexDuctCurves, name, BuiltInCategory.OST_DuctFitting, Domain.DomainHvac, shape, false) { }
    }

    public class Duct : MEPCurve
    {
        internal Duct(Document document, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, BuiltInCategory.OST_DuctCurves, type, curve, diameter, width, height) { }

        internal override Domain ConnectorDomain => Domain.DomainHvac;

        internal override ConnectorProfileType ProfileShape => ((MEPCurveType)Document.GetElement(TypeId)).Shape;

        /// <summary>A duct of the given profile; a round one's diameter is the width.</summary>
        public static Duct Create(Document document, XYZ start, XYZ end, ConnectorProfileType shape, double width, double height) =>
            Create<Duct>(document, document.CurveType(d => new DuctType(d, $"Duct {shape}", shape), shape), start, end,
                shape == ConnectorProfileType.Round ? width : 0, width, shape == ConnectorProfileType.Round ? width : height);
    }

    public class FlexDuct : MEPCurve
    {
        internal FlexDuct(Document document, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, BuiltInCategory.OST_FlexDuctCurves, type, curve, diameter, width, height) { }

        internal override Domain ConnectorDomain => Domain.DomainHvac;

        internal override ConnectorProfileType ProfileShape => ((MEPCurveType)Document.GetElement(TypeId)).Shape;

        public static FlexDuct Create(Document document, XYZ start, XYZ end, ConnectorProfileType shape, double width, double height) =>
            Create<FlexDuct>(document, document.CurveType(d => new FlexDuctType(d, $"Flex Duct {shape}", shape), shape), start, end,
                shape == ConnectorProfileType.Round ? width : 0, width, shape == ConnectorProfileType.Round ? width : height);
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class CableTrayType : MEPCurveType
    {
        internal CableTrayType(Document document, string name)
            : base(document, BuiltInCategory.OST_CableTray, name, BuiltInCategory.OST_CableTrayFitting, Domain.DomainCableTrayConduit, ConnectorProfileType.Rectangular, false) { }
    }

    internal class ConduitType : MEPCurveType
    {
        internal ConduitType(Document document, string name)
            : base(document, BuiltInCategory.OST_Conduit, name, BuiltInCategory.OST_ConduitFitting, Domain.DomainCableTrayConduit, ConnectorProfileType.Round, false) { }
    }

    public class CableTray : MEPCurve
    {
        internal CableTray(Document document, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, BuiltInCategory.OST_CableTray, type, curve, diameter, width, height) { }

        internal override Domain ConnectorDomain => Domain.DomainCableTrayConduit;

        internal override ConnectorProfileType ProfileShape => ConnectorProfileType.Rectangular;

        /// <summary>
        /// Revit's CableTray.Create takes a type id and a level id; this stub takes the width and
        /// height instead.
        /// </summary>
        public static CableTray Create(Document document, XYZ start, XYZ end, double width, double height) =>
            Create<CableTray>(document, document.CurveType(d => new CableTrayType(d, "Cable Tray")), start, end, 0, width, height);
    }

    public class Conduit : MEPCurve
    {
        internal Conduit(Document document, MEPCurveType type, Curve curve, double diameter, double width, double height)
            : base(document, BuiltInCategory.OST_Conduit, type, curve, diameter, width, height) { }

        internal override Domain ConnectorDomain => Domain.DomainCableTrayConduit;

        public static Conduit Create(Document document, XYZ start, XYZ end, double diameter) =>
            Create<Conduit>(document, document.CurveType(d => new ConduitType(d, "Conduit")), start, end, diameter, diameter, diameter);
    }
}
