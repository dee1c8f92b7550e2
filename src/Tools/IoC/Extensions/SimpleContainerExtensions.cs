using System;

namespace Braletor.Galrovio.Tools.IoC.Extensions
{
    public static class SimpleContainerExtensions
    {
        /// <summary>
        /// Registers TImplementation as the one instance of TService, made at the first request.
        /// </summary>
        public static SimpleContainer Singleton<TService, TImplementation>(this SimpleContainer container)
            where TImplementation : TService, new()
        {
            var instance = new Lazy<TService>(() => new TImplementation());
            return container.Register(typeof(TService), () => instance.Value);
        }

        /// <summary>
        /// Registers an instance made elsewhere as the one instance of TService.
        /// </summary>
        public static SimpleContainer Singleton<TService>(this SimpleContainer container, TService instance)
        {
            return container.Register(typeof(TService), () => instance);
        }
    }
}
