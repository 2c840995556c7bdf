/*
 * Keeps a process-wide registry of services, grouped by the runtime type of the definition they
 * were registered with. Register appends the service to its group, raises ServiceAdded and logs.
 * The lookup methods read those groups, optionally ordered by a caller-supplied key. A group's
 * list is created on its first registration and nothing here removes one, so every existing group
 * has at least one service. The registry is a static Dictionary with no locking, so it is meant to
 * be used from one thread.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using Microsoft.Extensions.Logging;
using ZLogger;

namespace _Absorber.Infrastructure.Services.Provider
{
        /// <summary>
        /// Static registry; the dictionary and the event persist until the domain unloads.
        /// </summary>
        [AbsLog]
        public static class ServiceLocator
        {
            /// <summary>
            /// Keyed by the concrete definition type, so a lookup by a base definition type finds
            /// nothing registered under a subclass.
            /// </summary>
            private static readonly Dictionary<Type, List<IService>> Services = new Dictionary<Type, List<IService>>();

            private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger("ServiceLocator"));

            private static ILogger Logger => _loggerLazy.Value;

            
            // Register a service
            public static void Register(ServiceDefinition type, IService service)
            {
                // The key is the runtime type of the definition object, not its declared type.
                var key = type.GetType();

                if (!Services.ContainsKey(key))
                {
                    Services[key] = new List<IService>();
                }

                // Nothing checks for duplicates, so registering the same instance twice stores it
                // twice and lookups return it twice.
                Services[key].Add(service);
                // Raised after the service is stored, so handlers can already find it through the
                // lookup methods.
                ServiceAdded?.Invoke(service);
                Logger.ZLogInformation($"[Services] Registered service of type: {Enum.GetName(typeof(ServiceProvider.ServiceType), type.Type)}");
            }
            
            public delegate object OrderServices<T>(IService<T> service) where T : ServiceDefinition;
            public delegate object OrderServices(IService service);
            public static event Action<IService> ServiceAdded;

            
            /// <summary>
            /// Returns an empty sequence when the type has no group. The cast and any ordering run
            /// lazily, when the caller enumerates the result.
            /// </summary>
            public static IEnumerable<IService<T>> GetByType<T>(OrderServices<T> orderBy = null) where T : ServiceDefinition
            {
                var type = typeof(T);
                var s = Services.TryGetValue(type, out var providers) ? providers.Cast<IService<T>>() : Enumerable.Empty<IService<T>>();
                // OrderBy sorts by the object key with the default comparer, and ties keep their
                // registration order.
                return orderBy == null ? s : s.OrderBy(orderBy.Invoke);
            }
            
            public static IEnumerable<IService> GetByType(Type type, OrderServices orderBy = null)
            {
                if (!Services.TryGetValue(type, out var providers)) return Enumerable.Empty<IService>();
                return orderBy == null ? providers : providers.OrderBy(orderBy.Invoke);
            }
            
            // Get the first service of a certain type
            public static IService<T> GetFirst<T>(OrderServices<T> orderBy = null) where T : ServiceDefinition
            {
                // Returns null when no service is registered. With an orderBy, the first service
                // after sorting is returned.
                return GetByType(orderBy).FirstOrDefault();
            }

           
            public static IService GetByName<T>(string serviceName) where T : ServiceDefinition
            {
                // Returns the first service in registration order whose definition name equals
                // serviceName exactly, or null if the type or the name is not found.
                return Services.TryGetValue(typeof(T), out var providers) ? providers.FirstOrDefault(service => service.Definition.ServiceName == serviceName) : null;
            }

            public static bool HasService(ServiceDefinition definition)
            {
                return Services.ContainsKey(definition.GetType());
            }
            
            /// <summary>
            /// True only if at least one service in the definition's group is currently in the
            /// ServiceIsRunning state.
            /// </summary>
            public static bool HasAvailableService(ServiceDefinition definition)
            {
                if (HasService(definition))
                {
                    return Services[definition.GetType()].Any(service => service.State == ServiceState.ServiceIsRunning);
                }

                return false;
            }

            #region Destroyed Fields

            /// <summary>
            /// Runs early at each play start. If a logger was already created, the lazy is replaced
            /// so a fresh logger is made; the registry itself is left as it is.
            /// </summary>
            [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
            private static void OnRuntimeInitializeOnLoadMethod()
            {
                if (_loggerLazy.IsValueCreated)
                    _loggerLazy = new Lazy<ILogger>(() =>ZLog.GetLogger("ServiceLocator"));
            }

            #endregion
        }
}
