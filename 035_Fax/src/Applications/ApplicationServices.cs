using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Fax.Reflection;

namespace Fax.Applications
{
    /// <summary>
    ///     Provides access to services registered for the current application.
    /// </summary>
    public sealed class ApplicationServices
    {
        /// <summary>
        /// Keys are the service type's full name, plus "~" and the name for named registrations, so
        /// one type can hold several instances.
        /// </summary>
        private static readonly Dictionary<string, Service> Implementations = new Dictionary<string, Service>();

        static ApplicationServices()
        {
            // Touching any member first registers the built-in defaults and then applies
            // ApplicationServices.xml if found, so file entries replace defaults.
            ApplicationServicesConfig.Default.Startup();
        }

        /// <summary>
        ///     Gets the registered instance of the specified service, or throws if no such service is available.
        /// </summary>
        /// <typeparam name="TService">The type of the requested service.</typeparam>
        /// <param name="name">An optional name for the service instance.</param>
        /// <returns>The requested service instance, or throws if no such service is available.</returns>
        public static TService Get<TService>(string name = null)
            where TService : class
        {
            return (TService)Get(typeof(TService), name);
        }

        /// <summary>
        ///     Gets the registered instance of the specified service, or throws if no such service is available.
        /// </summary>
        /// <param name="service">The type of the requested service.</param>
        /// <param name="name">An optional name for the service instance.</param>
        /// <returns>The requested service instance, or throws if no such service is available.</returns>
        public static object Get(Type service, string name = null)
        {
            // A service that is registered but whose factory returns null is reported here as not
            // registered.
            var instance = TryGet(service, name);
            if (instance == null)
            {
                throw new InvalidOperationException(string.Format("No service of type '{0}' is registered.", service.FullName));
            }
            return instance;
        }

        /// <summary>
        ///     Gets the registered instance of the specified service, or null if no such service is available.
        /// </summary>
        /// <typeparam name="TService">The type of the requested service.</typeparam>
        /// <param name="name">An optional name for the service instance.</param>
        /// <returns>The requested service instance, or null if no such service is available.</returns>
        public static TService TryGet<TService>(string name = null)
            where TService : class
        {
            return (TService)TryGet(typeof(TService), name);
        }

        /// <summary>
        ///     Gets the registered instance of the specified service, or null if no such service is available.
        /// </summary>
        /// <param name="service">The type of the requested service.</param>
        /// <param name="name">An optional name for the service instance.</param>
        /// <returns>The requested service instance, or null if no such service is available.</returns>
        public static object TryGet(Type service, string name = null)
        {
            var serviceName = GetServiceName(service.FullName, name);
            Service instance;
            lock (Implementations)
            {
                // The lock guards only the dictionary lookup; the instance is created after it is
                // released.
                Implementations.TryGetValue(serviceName, out instance);
            }

            if (instance == null) return null;

            // We must not hold a lock while instantiating the service
            return instance.GetInstance();
        }

        /// <summary>
        ///     Registers an instance of the specified service.
        /// </summary>
        /// <typeparam name="TService">The service to register.</typeparam>
        /// <param name="value">The instance of the service, which is treated as a singleton.</param>
        /// <param name="name">An optional name for the service being registered.</param>
        public static void Register<TService>(TService value, string name = null)
            where TService : class
        {
            Register(typeof(TService), value, name);
        }

        /// <summary>
        ///     Registers an instance of the specified service.
        /// </summary>
        /// <param name="service">The service to register.</param>
        /// <param name="value">The instance of the service, which is treated as a singleton.</param>
        /// <param name="name">An optional name for the service being registered.</param>
        public static void Register(Type service, object value, string name = null)
        {
            // The given value is wrapped in a singleton factory, so every Get returns this same
            // object.
            Register(service, () => value, true, name);
        }


        /// <summary>
        ///     Registers or sets the instance of a given service.  If isSingleton is true, the
        ///     factory is only invoked once (and subsequently, the first instance returned for
        ///     all callers).  If isSingleton is false, the factory is invoked each time
        ///     a new request is made for a service.
        /// </summary>
        /// <typeparam name="TService">The service to register.</typeparam>
        /// <param name="factory">A no-arg factory that generates the service instance.</param>
        /// <param name="isSingleton">Indicates whether the service is treated as a singleton.</param>
        /// <param name="name">An optional name for the service being registered.</param>
        public static void Register<TService>(Func<TService> factory, bool isSingleton, string name = null)
            where TService : class
        {
            Register(typeof(TService), factory, isSingleton, name);
        }

        /// <summary>
        ///     Registers or sets the instance of a given service.  If isSingleton is true, the
        ///     factory is only invoked once (and subsequently, the first instance returned for
        ///     all callers).  If isSingleton is false, the factory is invoked each time
        ///     a new request is made for a service.
        /// </summary>
        /// <param name="service">The service to register.</param>
        /// <param name="factory">A no-arg factory that generates the service instance.</param>
        /// <param name="isSingleton">Indicates whether the service is treated as a singleton.</param>
        /// <param name="name">An optional name for the service being registered.</param>
        public static void Register(Type service, Func<object> factory, bool isSingleton, string name = null)
        {
            // The key comes from the type's full name, so Get and Register must name the exact
            // same service type, not a base or derived type.
            var typeReference = new TypeReference { TypeName = service.FullName, AssemblyPath = service.Assembly.Location };
            Register(typeReference, factory, isSingleton, false, name);
        }

        internal static void Register(TypeReference typeReference, Func<object> factory, bool isSingleton, bool deferInstantiation, string name)
        {
            Service service;
            lock (Implementations)
            {
                var serviceName = GetServiceName(typeReference.TypeName, name);
                service = new Service(typeReference, factory, isSingleton);
                // Registering again under the same key replaces the earlier entry, and any
                // instance it already built is dropped.
                Implementations[serviceName] = service;
            }

            // Unless deferred, a singleton is built here, after the registry lock is released, so a
            // failing factory throws from Register after the entry is already stored.
            if (!deferInstantiation) service.GetInstance();
        }

        /// <summary>
        ///     Removes the registered instance of the specified service.
        /// </summary>
        /// <typeparam name="TService">The service to remove from registration.</typeparam>
        /// <param name="name">An optional name for the service being unregistered.</param>
        /// <returns>True if the registration was successfully removed, otherwise false.</returns>
        public static bool Unregister<TService>(string name = null)
            where TService : class
        {
            return Unregister(typeof(TService), name);
        }

        /// <summary>
        ///     Removes the registered instance of the specified service.
        /// </summary>
        /// <param name="service">The service to remove from registration.</param>
        /// <param name="name">An optional name for the service being unregistered.</param>
        /// <returns>True if the registration was successfully removed, otherwise false.</returns>
        public static bool Unregister(Type service, string name = null)
        {
            var serviceName = GetServiceName(service.FullName, name);
            lock (Implementations)
            {
                return Implementations.Remove(serviceName);
            }
        }

        internal static IEnumerable<Service> GetRegisteredServices()
        {
            lock (Implementations)
            {
                // A snapshot copy is returned so callers can enumerate it without holding the lock
                // while other threads register.
                return Implementations.Values.ToList();
            }
        }

        private static string GetServiceName(string serviceTypeFullName, string name)
        {
            if (serviceTypeFullName == null)
            {
                throw new ArgumentException("Service type name is not available.", "serviceTypeFullName");
            }

            if (name != null)
            {
                // A null name means the unnamed registration; an empty or whitespace name is
                // rejected so it cannot collide with or shadow it.
                if (name.Trim().Length == 0)
                {
                    throw new ArgumentException("Name cannot be empty or consist completely of whitespace.");
                }

                // Example: type Fax.Logging.ILogger with name "Alt" is stored as
                // "Fax.Logging.ILogger~Alt".
                serviceTypeFullName = serviceTypeFullName + "~" + name;
            }
            return serviceTypeFullName;
        }

        internal class Service
        {
            private readonly TypeReference typeReference;
            private readonly Func<object> factory;
            private readonly bool isSingleton;

            /// <summary>
            /// Volatile so the first null check outside the lock sees an instance published by
            /// another thread.
            /// </summary>
            private volatile object implementation;

            /// <summary>
            /// Counts callers inside the singleton lock; a second one can only be the same thread
            /// re-entering the lock through a recursive request for this service.
            /// </summary>
            private int getInstanceCallers;

            public Service(TypeReference typeReference, Func<object> factory, bool isSingleton)
            {
                this.typeReference = typeReference;
                this.factory = factory;
                this.isSingleton = isSingleton;
            }

            public TypeReference Type
            {
                get { return typeReference; }
            }

            private readonly object singletonLock = new object();

            public object GetInstance()
            {
                // A non-singleton runs its factory on every call, with no locking and no recursion
                // check.
                if (!isSingleton)
                {
                    return factory();
                }

                if (implementation == null)
                {
                    lock (singletonLock)
                    {
                        try
                        {
                            // A factory that asks for its own service would recurse without end,
                            // so it is stopped here with a clear error instead.
                            if (Interlocked.Increment(ref getInstanceCallers) > 1)
                            {
                                throw new InvalidOperationException(string.Format("Instantiating {0} resulted in requesting that same service.", Type.TypeName));
                            }

                            if (implementation == null)
                            {
                                // If the factory throws, nothing is cached and the next call tries
                                // again.
                                implementation = factory();
                            }
                        }
                        finally
                        {
                            // The counter is restored even when the factory throws, so a failed
                            // attempt does not block later ones.
                            Interlocked.Decrement(ref getInstanceCallers);
                        }
                    }
                }

                return implementation;
            }

            public bool IsSingleton
            {
                get { return isSingleton; }
            }
        }
    }
}
