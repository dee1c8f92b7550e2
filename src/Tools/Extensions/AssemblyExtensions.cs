using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Braletor.Galrovio.Tools.Extensions
{
    public static class AssemblyExtensions
    {
        /// <summary>
        /// The assembly's concrete, closed types that implement or derive from the given type.
        /// </summary>
        public static IEnumerable<Type> GetConcreteSubTypesOf(this Assembly assembly, Type type)
        {
            return assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters && type.IsAssignableFrom(t));
        }
    }
}
