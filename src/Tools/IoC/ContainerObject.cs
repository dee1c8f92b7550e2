namespace Braletor.Galrovio.Tools.IoC
{
    /// <summary>
    /// Base of the objects that resolve their services from the process container.
    /// </summary>
    public abstract class ContainerObject
    {
        protected SimpleContainer Container => SimpleContainer.Container;
    }
}
