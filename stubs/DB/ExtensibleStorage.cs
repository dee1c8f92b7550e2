// A plain stand-in for Revit's API (a CAD host that can't be had here), written from the calls in src/.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    public enum AccessLevel { Public, Vendor }

    public class Field
    {
        internal Field(string name, Type valueType)
        {
            FieldName = name;
            ValueType = valueType;
        }

        internal string FieldName { get; }
        internal Type ValueType { get; }
    }

    /// <summary>A schema, registered for the process by its GUID when finished.</summary>
    public class Schema
    {
        private static readonly Dictionary<Guid, Schema> Registered = new Dictionary<Guid, Schema>();
        private readonly Dictionary<string, Field> _fields = new Dictionary<string, Field>();

        internal Schema(SchemaBuilder builder)
        {
            GUID = builder.Guid;
            VendorId = builder.VendorId;
            WriteAccessLevel = builder.WriteAccessLevel;
            builder.Fields.ForEach(f => _fields[f.FieldName] = f);
        }

        internal Guid GUID { get; }
        public string VendorId { get; }
        public AccessLevel WriteAccessLevel { get; }

        public static Schema Lookup(Guid guid) => Registered.TryGetValue(guid, out var schema) ? schema : null;

        public Field GetField(string fieldName) => _fields.TryGetValue(fieldName, out var field) ? field : null;

        internal static Schema Register(Schema schema) => Registered[schema.GUID] = schema;
    }

    public class SchemaBuilder
    {
        internal readonly List<Field> Fields = new List<Field>();

        public SchemaBuilder(Guid guid) => Guid = guid;

        internal Guid Guid { get; }
        internal string VendorId { get; private set; }
        internal AccessLevel WriteAccessLevel { get; private set; }

        /// <summary>
        /// This method and SetSchemaName ignore their argument in this stub. Revit keeps the read
        /// access level and the schema name on the finished schema.
        /// </summary>
        public SchemaBuilder SetReadAccessLevel(AccessLevel level) => this;
        public SchemaBuilder SetWriteAccessLevel(AccessLevel level) { WriteAccessLevel = level; return this; }
        public SchemaBuilder SetVendorId(string vendorId) { VendorId = vendorId; return this; }
        public SchemaBuilder SetSchemaName(string name) => this;

        public void AddSimpleField(string fieldName, Type fieldType) => Fields.Add(new Field(fieldName, fieldType));

        public Schema Finish() => Schema.Register(new Schema(this));
    }

    /// <summary>Values of a schema's fields; an entity made without a schema is not valid.</summary>
    public class Entity
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        internal Entity() { }

        public Entity(Schema schema) => Schema = schema;

        internal Entity(Entity source) : this(source.Schema)
        {
            foreach (var pair in source._values)
            {
                _values[pair.Key] = pair.Value;
            }
        }

        internal Schema Schema { get; }

        public bool IsValid() => Schema != null;

        public T Get<T>(Field field) => _values.TryGetValue(field.FieldName, out var value) ? (T)value : default(T);

        public void Set<T>(Field field, T value)
        {
            if (field == null || !field.ValueType.IsAssignableFrom(typeof(T)))
            {
                throw new Exceptions.ArgumentException("The field does not take a value of this type.");
            }

            _values[field.FieldName] = value;
        }
    }
}
