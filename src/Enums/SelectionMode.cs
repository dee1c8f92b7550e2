namespace Braletor.Galrovio.Revit.Enums
{
    /// <summary>
    /// Specifies whether a single or multiple objects can be selected.
    /// </summary>
    public enum SelectionMode
    {
        /// <summary>
        /// The user can select single object.
        /// </summary>
        Single = 1,

        /// <summary>
        /// The user can select multiple objects.
        /// </summary>
        Multiple = 2
    }
}
