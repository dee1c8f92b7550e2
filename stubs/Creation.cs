// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Exceptions;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;

namespace Autodesk.Revit.Creation
{
    /// <summary>
    /// Places family instances and fittings. A fitting comes from the curve type (its routing
    /// preference, else its default) and is connected to the connectors given, facing each.
    /// </summary>
    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document) => _document = document;

        /// <summary>
        /// Revit's NewElbowFitting also throws this when the two connectors are parallel.
        /// </summary>
        public FamilyInstance NewElbowFitting(Connector connector1, Connector connector2)
        {
            if (connector1.CoordinateSystem.BasisZ.CrossProduct(connector2.CoordinateSystem.BasisZ).IsZeroLength())
            {
                throw new InvalidOperationException("Fitting cannot be created between the input connectors because the angle between them is too small or too large.");
            }

            return NewFitting(RoutingPreferenceRuleGroupType.Elbows, t => t.Elbow, connector1, connector2);
        }

        public FamilyInstance NewTransitionFitting(Connector connector1, Connector connector2) =>
            NewFitting(RoutingPreferenceRuleGroupType.Transitions, t => t.Transition, connector1, connector2);

        public FamilyInstance NewCrossFitting(Connector connector1, Connector connector2, Connector connector3, Connector connector4) =>
            NewFitting(RoutingPreferenceRuleGroupType.Crosses, t => t.Cross, connector1, connector2, connector3, connector4);

        /// <summary>A tap from the connector onto the curve, joined there through a curve connector.</summary>
        public FamilyInstance NewTakeoffFitting(Connector connector, MEPCurve curve)
        {
            var line = (Line)((LocationCurve)curve.Location).Curve;
            var foot = line.Project(connector.Origin).XYZPoint;
            var onCurve = new Connector(curve, curve.ConnectorManager, ConnectorType.Curve, connector.Domain, curve.ProfileShape,
                () => Connector.Frame(foot, connector.Origin - foot));
            return NewFitting(RoutingPreferenceRuleGroupType.Junctions, t => t.Tap, connector, onCurve);
        }

        /// <summary>
        /// structuralType is ignored in this stub; Revit sets the instance's structural usage from
        /// it.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Place(location, symbol, null, level, true);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) =>
            Place(location, symbol, null, null, true);

        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType) =>
            Place(curve.GetEndPoint(0), symbol, curve, level, true);

        /// <summary>A model curve; the curve must lie in the sketch plane.</summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            var plane = sketchPlane.GetPlane();
            if (new[] { curve.GetEndPoint(0), curve.GetEndPoint(1) }.Any(p => Math.Abs((p - plane.Origin).DotProduct(plane.Normal)) > 1e-6))
            {
                throw new ArgumentException("Curve must be in the plane");
            }

            return new ModelCurve(_document, curve);
        }

        private FamilyInstance Place(XYZ location, FamilySymbol symbol, Curve curve, Level level, bool withLayout)
        {
            if (symbol == null)
            {
                throw new ArgumentNullException("symbol");
            }

            if (!symbol.IsActive)
            {
                throw new ArgumentException("The symbol is not active.");
            }

            return new FamilyInstance(_document, symbol, location, curve, level, withLayout);
        }

        private FamilyInstance NewFitting(RoutingPreferenceRuleGroupType group, Func<MEPCurveType, FamilySymbol> fallback, params Connector[] connectors)
        {
            var type = (MEPCurveType)_document.GetElement(connectors[0].Owner.GetTypeId());
            var preferred = type.RoutingPreferenceManager?.GetMEPPartId(group, new RoutingConditions(RoutingPreferenceErrorLevel.None));
            var symbol = _document.GetElement(preferred) as FamilySymbol ?? fallback(type)
                         ?? throw new InvalidOperationException($"No fitting of the {group} group is set for the curve type.");

            // The fitting stands where the connectors' axes meet, else at their middle.
            var axis1 = Line.CreateUnbound(connectors[0].Origin, connectors[0].CoordinateSystem.BasisZ);
            var axis2 = Line.CreateUnbound(connectors[1].Origin, connectors[1].CoordinateSystem.BasisZ);
            var location = axis1.Intersect(axis2, out var results) == SetComparisonResult.Overlap
                ? results.get_Item(0).XYZPoint
                : connectors.Aggregate(XYZ.Zero, (sum, c) => sum + c.Origin) / connectors.Length;
            var fitting = Place(location, symbol, null, connectors[0].Owner is MEPCurve c0 ? c0.ReferenceLevel : null, false);
            foreach (var connector in connectors)
            {
                var frame = connector.CoordinateSystem;
                var own = fitting.AddConnector(frame.Origin - location, -frame.BasisZ, connector.Domain, connector.Shape);
                own.CopySize(connector);
                own.ConnectTo(connector);
            }

            return fitting;
        }
    }
}
