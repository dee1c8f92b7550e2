using System;
using System.Collections.Generic;

namespace Braletor.Galrovio.Tools.IoC
{
    /// <summary>
    /// A minimal service container: each service type maps to a factory that gives its instance.
    /// </summary>
    public class SimpleContainer
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        /// <summary>
        /// The one container of the process.
        /// </summary>
        public static SimpleContainer Container { get; } = new SimpleContainer();

        /// <summary>
        /// The registered service, or null when none is registered for T.
        /// </summary>
        public T GetService<T>()
        {
            return _factories.TryGetValue(typeof(T), out var factory) ? (T)factory() : default(T);
        }

        /// <summary>
        /// Registers the factory of a service, replacing an earlier one.
        /// </summary>
        public SimpleContainer Register(Type serviceType, Func<object> factory)
        {
            _factories[serviceType] = factory;
            return this;
        }
    }
}
