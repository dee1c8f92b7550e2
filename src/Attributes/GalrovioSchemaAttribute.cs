#region Namespaces

using System;

using Autodesk.Revit.DB.ExtensibleStorage;

#endregion

namespace Braletor.Galrovio.Revit.Attributes
{
    /// <summary>
    /// Represents schema used to control revit element user data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GalrovioSchemaAttribute : Attribute
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GalrovioSchemaAttribute" /> class.
        /// </summary>
        public GalrovioSchemaAttribute(string guid)
        {
            this.SchemaId = guid;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// By default anyone can read the data, but only the vendor can write it.
        /// </summary>
        public AccessLevel ReadAccessLevel { get; set; } = AccessLevel.Public;

        public string Name { get; set; }

        /// <summary>
        /// Fixed when constructed; the string is not checked here.
        /// </summary>
        public string SchemaId { get; }

        public string VenderId { get; set; } = "SOLBEVIO";

        public AccessLevel WriteAccessLevel { get; set; } = AccessLevel.Vendor;

        #endregion
    }
}
