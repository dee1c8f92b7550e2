/*
 * Adds helper methods to Revit elements: category checks, parameter lookup, active-view graphic
 * overrides, a geometric intersection test, and reading and writing extensible-storage data.
 * Temporary highlighting saves the element's active-view overrides, applies new ones in a
 * transaction, runs the caller's code, and restores the saved ones in a second transaction, even
 * when that code throws. Storage data is keyed by a schema built from attributes on a marker type:
 * GetSchema reads the class attribute for the GUID, name and access levels, and Fields turns the
 * attributed properties into schema fields. ReadData and WriteData resolve that schema first and
 * return null or false rather than throwing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using Braletor.Galrovio.Revit.Attributes;
using Braletor.Galrovio.Revit.Options;
using System;
using System.Collections.Generic;
using System.Linq;
using ElementType = Autodesk.Revit.DB.ElementType;

namespace Braletor.Galrovio.Revit.Extensions
{
    public static class ElementExtensions
    {
        public static void Delete(this Element element)
        {
            element.Document.Delete(element.Id);
        }

        public static BuiltInCategory GetBuiltInCategory(this Element element)
        {
            // The category's element id holds the built-in category's integer value, so casting it
            // to the enum gives the matching BuiltInCategory member.
            return (BuiltInCategory)element.Category.Id.IntegerValue;
        }

        
        /// <summary>
        /// 临时显示element的highlight属性，并执行action
        /// </summary>
        public static void TemporaryHighlight(this Element element, UIDocument uiDocument, OverrideGraphicSettings highlight, Action action)
        {
            if (element == null) return;
            if (action == null) return;
            // With no highlight or no UI document the action still runs, just without any change
            // to the view.
            if (highlight == null || uiDocument == null)
            {
                action.Invoke();
                return;
            }

            // Taken from the active view; with no active view this is null, and the later restore
            // does nothing because SetOverrides ignores null settings.
            var savedGraphicSettings = element.GetOverrides();

            try
            {
                // A failure while applying the highlight is swallowed, so the action still runs
                // unhighlighted.
                element.Document?.Transaction(() => element.SetOverrides(highlight), 
                    new TransactionOptions("highlight"));
            }
            catch(Exception e) { }

            try
            {
                action.Invoke();
            }
            finally
            {
                // Restore runs in its own transaction, even when the action throws; any failure
                // here is swallowed too.
                try
                {
                    element.Document?.Transaction(() => element.SetOverrides(savedGraphicSettings), 
                        new TransactionOptions("highlight restore"));
                }
                catch (Exception e) { }
            }
        }

        /// <summary>
        /// Works like the Action overload but returns the function's result, and refreshes the
        /// active view inside each transaction so the highlight shows while the function runs and
        /// is gone after the restore.
        /// </summary>
        public static T TemporaryHighlight<T>(this Element element, UIDocument uiDocument, OverrideGraphicSettings highlight, Func<T> func)
        {
            if (element == null) return default(T);
            if (func == null) return default(T);
            // Without a highlight or a UI document the function's result is returned directly and
            // no transaction is opened.
            if (highlight == null || uiDocument == null) return func.Invoke();

            var savedGraphicSettings = element.GetOverrides();

            try
            {
                element.Document?.Transaction(() =>
                {
                    element.SetOverrides(highlight);
                    uiDocument.RefreshActiveView();
                }, new TransactionOptions("highlight"));
            }
            catch (Exception e) { }

            try
            {
                // The finally block runs after this value is computed, so the restore takes place
                // before the caller receives the result.
                return func.Invoke();
            }
            finally
            {
                try
                {
                    element.Document?.Transaction(() =>
                    {
                        element.SetOverrides(savedGraphicSettings);
                        uiDocument.RefreshActiveView();
                    }, new TransactionOptions("highlight restore"));
                }
                catch (Exception e) { }
            }
        }

        public static ElementType GetElementType(this Element element)
        {
            // Returns null when the type id does not resolve to an ElementType, for example when
            // the element has no type.
            return element.Document.GetElement(element.GetTypeId()) as ElementType;
        }

        public static OverrideGraphicSettings GetOverrides(this Element element)
        {
            return element.Document.ActiveView?.GetElementOverrides(element.Id);
        }

        public static Parameter GetParameter(this Element element, string paraName)
        {
            return element.LookupParameter(paraName);
        }

        public static Parameter GetParameter(this Element element, int builtInParameterIdValue)
        {
            var param = (BuiltInParameter)builtInParameterIdValue;
            // An INVALID id returns null at once and the element is not queried.
            if (param == BuiltInParameter.INVALID) return null;
            return element.get_Parameter(param);
        }

        public static bool IsBeam(this Element element)
        {
            return element.GetBuiltInCategory() == BuiltInCategory.OST_StructuralFraming;
        }

        public static bool IsCeiling(this Element element)
        {
            return element.GetBuiltInCategory() == BuiltInCategory.OST_Ceilings;
        }

        public static bool IsFloor(this Element element)
        {
            return element.GetBuiltInCategory() == BuiltInCategory.OST_Floors;
        }

        public static bool IsIntersectedWith(this Element element, Element another)
        {
            if (element == null || another == null) return false;
            var document = element.Document;
            // The active view's bounding box gives a cheap first filter. When the element is not
            // shown in that view its model box is used, and an element with no box at all has no
            // geometry to intersect.
            var boundingBox = element.get_BoundingBox(document.ActiveView) ?? element.get_BoundingBox(null);
            if (boundingBox == null) return false;
            var outline = new Outline(boundingBox.Min, boundingBox.Max);
            // The bounding-box filter is a quick outline check that narrows the candidates before
            // the geometric filter below runs.
            var boundingBoxIntersectsFilter = new BoundingBoxIntersectsFilter(outline);

            var filteredElementCollector = new FilteredElementCollector(document).WherePasses(boundingBoxIntersectsFilter);
            // This filter tests real solid geometry against the element, so only elements that
            // truly intersect it pass.
            var elementIntersectsElementFilter = new ElementIntersectsElementFilter(element);

            filteredElementCollector = filteredElementCollector.WherePasses(elementIntersectsElementFilter);
            // The collector gathers every element that intersects, and the result is true only if
            // the other element is among them.
            return filteredElementCollector.ToElements().Any(e => e.Id.Equals(another.Id));
        }

        public static bool IsRoof(this Element element)
        {
            return element.GetBuiltInCategory() == BuiltInCategory.OST_Roofs;
        }

        public static bool IsRoofSoffit(this Element element)
        {
            return element.GetBuiltInCategory() == BuiltInCategory.OST_RoofSoffit;
        }

        public static bool IsWall(this Element element)
        {
            return element.GetBuiltInCategory() == BuiltInCategory.OST_Walls;
        }

        public static TField ReadData<TSchema, TField>(this Element element, string fieldName) where TField : class
        {
            try
            {
                // If TSchema has no schema id, GetSchema returns null; the GetField call then
                // throws, and the catch below returns null.
                var schema = GetSchema(typeof(TSchema));


                var field = schema.GetField(fieldName);
                var entity = element.GetEntity(schema);
                // An invalid entity means the element has never stored data under this schema, so
                // null is returned.
                return entity.IsValid() == false ? default(TField) : entity.Get<TField>(field);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return default(TField);
            }
        }

        public static void SetOverrides(this Element element, OverrideGraphicSettings settings)
        {
            if (settings == null) return;
            // With no active view nothing is set.
            element.Document.ActiveView?.SetElementOverrides(element.Id, settings);
        }

        public static bool WriteData<TSchema, TField>(this Element element, string fieldName, TField data,
            bool withTransaction = true)
            where TField : class
        {
            try
            {
                // When withTransaction is false the options passed are null, leaving it to the
                // caller to provide any transaction needed.
                return element.Document.Transaction(() =>
                    {
                        var schema = GetSchema(typeof(TSchema));
                        var entity = element.GetEntity(schema);
                        // An existing entity is reused so its other fields keep their values; only
                        // an element without data gets a new entity.
                        if (entity.IsValid() == false) entity = new Entity(schema);

                        var field = schema.GetField(fieldName);
                        entity.Set<TField>(field, data);
                        // The entity is a value that has been changed locally, so it must be set
                        // back on the element for the write to take effect.
                        element.SetEntity(entity);
                        return true;
                    },
                    withTransaction ? new TransactionOptions("Write entity") : null);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        private static IDictionary<string, Type> Fields(Type type)
        {
            // Properties without a GalrovioEntityAttribute are dropped; if two properties use the
            // same field name, ToDictionary throws.
            return type.GetProperties()
                .Select(property => property.GetCustomAttributes(typeof(GalrovioEntityAttribute), true).Cast<GalrovioEntityAttribute>().FirstOrDefault())
                .Where(attr => attr != null)
                .ToDictionary(attr => attr.FieldName, attr => attr.DataType);
        }

        private static Schema GetSchema(Type type)
        {
            try
            {
                var schemaAttribute = type.GetCustomAttributes(typeof(GalrovioSchemaAttribute), false)
                    .Cast<GalrovioSchemaAttribute>()
                    .FirstOrDefault();

                if (string.IsNullOrEmpty(schemaAttribute?.SchemaId)) return null;

                var guid = new Guid(schemaAttribute.SchemaId);
                // The lookup runs before the builder so a schema already registered under this
                // GUID is reused and never built twice.
                var schema = Schema.Lookup(guid);
                if (schema != null) return schema;

                var builder = new SchemaBuilder(guid);
                builder.SetReadAccessLevel(schemaAttribute.ReadAccessLevel);
                builder.SetWriteAccessLevel(schemaAttribute.WriteAccessLevel);
                // The vendor id is set only when it is non-blank; otherwise the builder's default
                // is left in place.
                if (!string.IsNullOrWhiteSpace(schemaAttribute.VenderId))
                {
                    builder.SetVendorId(schemaAttribute.VenderId);
                }

                builder.SetSchemaName(schemaAttribute.Name);
                // Each attributed property becomes one simple field, so a marker type with two
                // attributed properties gives a schema with two fields.
                Fields(type).ToList().ForEach(f => { builder.AddSimpleField(f.Key, f.Value); });

                schema = builder.Finish();

                return schema;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // The exception, for example a malformed GUID string, is logged and then rethrown,
                // so the catch blocks in ReadData and WriteData turn it into null or false.
                throw;
            }
        }
    }
}
