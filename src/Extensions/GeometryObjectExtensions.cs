namespace Braletor.Galrovio.Revit.Extensions
{
#pragma warning disable CS1591
    /// <summary>
    /// Holds no members for now.
    /// </summary>
    public static class GeometryObjectExtensions
    {
    }
#pragma warning restore CS1591
}
