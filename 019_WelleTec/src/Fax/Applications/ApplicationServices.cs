using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Fax.Reflection;

namespace Fax.Applications
{
	/// <summary>
	/// Registry of services keyed by the type's full name plus an optional name; a later
	/// registration under the same key replaces the earlier one.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Service", Justification = "Don't understand problem.")]
	public sealed class ApplicationServices
	{
		[SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Service", Justification = "Don't understand problem.")]
		internal class Service
		{
			/// <summary>
			/// Kept so GetConfig can write out the registered type.
			/// </summary>
			readonly TypeReference typeReference;
			readonly Func<object> factory;
			readonly bool isSingleton;
			readonly object singletonLock = new object();
			/// <summary>
			/// Volatile so the unlocked null check below sees a fully published instance.
			/// </summary>
			volatile object implementation;
			/// <summary>
			/// Counts nested entries into the factory for this service while the lock is held.
			/// </summary>
			int getInstanceCallers;

			public Service(TypeReference typeReference, Func<object> factory, bool isSingleton)
			{
				this.typeReference = typeReference;
				this.factory = factory;
				this.isSingleton = isSingleton;
			}

			public TypeReference Type
			{
				get { return this.typeReference; }
			}

			public object GetInstance()
			{
				// Non-singletons get a fresh factory call every time, with no lock and no caching.
				if (this.isSingleton == false)
				{
					return this.factory();
				}

				// implement double-checked locking because we expect threads to access this service for the duration of their execution
				if (implementation == null)
				{
					lock (this.singletonLock)
					{
						// The lock is reentrant, so the same thread can reach here again if the
						// factory asks for this same service; a count above 1 turns that recursion
						// into an error instead of a stack overflow.
						if (System.Threading.Interlocked.Increment(ref getInstanceCallers) > 1)
						{
							throw new InvalidOperationException(string.Format("Instantiating {0} resulted in requesting that same service.", Type.TypeName));
						}
						
						//This flow is needed to process the initialization of services in a Fax dll that depends on another service in another Fax dll, but is initialized 
						//synchronously ~ initializing assembly1.service1 leads to the initialization of assembly2.service2. To avoid this problem, we will use 
						//deferred initialization for some services.

						try
						{
							// Second check under the lock, because another thread may have
							// finished creating the instance while this one waited.
							if (implementation == null)
							{
								// If the factory throws, nothing is cached and the next call tries
								// again.
								implementation = this.factory();
							}
						}
						finally
						{
							// Decrementing in finally keeps the counter at zero even after a
							// failed factory, so later calls do not hit the recursion error.
							System.Threading.Interlocked.Decrement(ref getInstanceCallers);
						}
						
					}
				}
				
				return implementation;
			}

			public bool IsSingleton
			{
				get { return this.isSingleton; }
			}
		}

		/// <summary>
		/// Every read and write of this dictionary goes through a lock on it.
		/// </summary>
		static readonly Dictionary<string, Service> Implementations = new Dictionary<string, Service>();

		/// <summary>
		/// Runs before the first use of the class, so defaults and the XML config are in place
		/// before any Get.
		/// </summary>
		static ApplicationServices()
		{
			// ensure proper configuration is used
			// this must go AFTER Implementations is initialized, as there is a strong assumption
			// that this has been initialized BEFORE starting up the configuration
			ApplicationServicesConfig.Default.Startup();
		}

		public static TService Get<TService>(string name = null)
			where TService : class
		{
			return (TService)Get(typeof(TService), name);
		}

		public static object Get(Type service, string name = null)
		{
			object value = TryGet(service, name);
			if (value == null)
			{
				// Get treats a missing registration as an error, while TryGet returns null for it.
				throw new InvalidOperationException(string.Format("No service of type '{0}' is registered.", service.FullName));
			}
			return value;
		}

		public static TService TryGet<TService>(string name = null)
			where TService : class
		{
			return (TService)TryGet(typeof(TService), name);
		}

		public static object TryGet(Type service, string name = null)
		{
			string serviceName = GetServiceName(service.FullName, name);
			Service result;
			// Only the lookup is locked; GetInstance runs outside this lock so that factories can
			// resolve other services.
			lock (Implementations)
			{
				Implementations.TryGetValue(serviceName, out result);
			}
			if (result == null)
			{
				return null;
			}
			// A factory that returns null shows up to Get as "not registered".
			return result.GetInstance();
		}

		public static void Register<TService>(TService value, string name = null)
			where TService : class
		{
			Register(typeof(TService), value, name);
		}

		public static void Register(Type service, object value, string name = null)
		{
			// The value is wrapped as a singleton factory that always returns the same object.
			Register(service, () => value, true, name);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Fine.")]
		public static void Register<TService>(Func<TService> factory, bool isSingleton, string name = null)
			where TService : class
		{
			Register(typeof(TService), factory, isSingleton, name);
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Fine.")]
		public static void Register(Type service, Func<object> factory, bool isSingleton, string name = null)
		{
			var typeReference = new TypeReference
			{
				TypeName = service.FullName,
				AssemblyPath = service.Assembly.Location
			};

			// Public registrations always create the instance at once, never deferred.
			Register(typeReference, factory, isSingleton, false, name);
		}

		internal static void Register(TypeReference typeReference, Func<object> factory, bool isSingleton, bool deferInstantiation, string name)
		{
			Service service;
			lock (Implementations)
			{
				string serviceName = GetServiceName(typeReference.TypeName, name);
				service = new Service(typeReference, factory, isSingleton);
				// Replaces any existing entry with the same key, without an error.
				Implementations[serviceName] = service;
			}

			if (!deferInstantiation)
			{
				// Creating the instance outside the registry lock means a factory that resolves
				// another service never waits on the registry lock while holding a singleton lock.
				service.GetInstance();
			}
		}
		
		public static bool Unregister<TService>(string name = null)
			where TService : class
		{
			return Unregister(typeof(TService), name);
		}

		public static bool Unregister(Type service, string name = null)
		{
			string serviceName = GetServiceName(service.FullName, name);
			lock (Implementations)
			{
				return Implementations.Remove(serviceName);
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "This could take a long time.")]
		internal static IEnumerable<Service> GetRegisteredServices()
		{
			lock (Implementations)
			{
				// The copy lets callers enumerate without holding the lock.
				return Implementations.Values.ToList();
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Don't understand problem.")]
		static string GetServiceName(string serviceTypeFullName, string name)
		{
			if (serviceTypeFullName == null) //occurs in x64 when calling Fax|Application|ApplicationServices.Get<Fax|Application|TCommandManager>()
			{
				throw new ArgumentException("Service type name is not available.", "serviceTypeFullName");
			}

			// A null name gives the plain type key; an empty or all-whitespace name is rejected.
			if (name != null)
			{
				if (name.Trim().Length == 0)
				{
					throw new ArgumentException("Name cannot be empty or consist completely of whitespace.");
				}

				// append the name to the full name
				// this hopefully ensures unique names
				serviceTypeFullName += "~" + name; // use an unsupported char in C# as a separator
			}

			return serviceTypeFullName;
		}
	}
}
