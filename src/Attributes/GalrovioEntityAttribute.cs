#region Namespaces

using System;

#endregion

namespace Braletor.Galrovio.Revit.Attributes
{
    /// <summary>
    /// Represents an entity used to control revit element user data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class GalrovioEntityAttribute : Attribute
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GalrovioEntityAttribute" /> class.
        /// </summary>
        public GalrovioEntityAttribute()
        {
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Type and field name of one stored value; both are optional and may be left unset.
        /// </summary>
        public Type DataType { get; set; }

        public string FieldName { get; set; }

        #endregion
    }
}
