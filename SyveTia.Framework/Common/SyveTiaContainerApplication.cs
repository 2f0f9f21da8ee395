using System;
using System.Collections.Generic;

namespace SyveTia.Common
{
    /// <summary>
    /// The services that the hosting application registers, found by their type.
    /// </summary>
    public static class SyveTiaContainerApplication
    {
        private static readonly Dictionary<Type, object> smServices = new Dictionary<Type, object>();

        /// <summary>
        /// Registers the service of type T, replacing an earlier one.
        /// </summary>
        public static void RegisterService<T>(T service) where T : class
        {
            lock (smServices)
            {
                smServices[typeof(T)] = service;
            }
        }

        /// <summary>
        /// The service of type T that the host registered, or null where none was.
        /// </summary>
        public static T GetService<T>() where T : class
        {
            lock (smServices)
            {
                object service;
                return smServices.TryGetValue(typeof(T), out service) ? (T)service : null;
            }
        }
    }
}
