/*
 * Street View service that, once initialized, exposes a Google Street View image URL builder made
 * from its definition. Initialization also checks whether the current Netcode role is allowed by
 * the definition's ServiceAccess flags. It then sets State to success or configuration error,
 * which raises StateChanged if the state changed.
 */
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Services.Abstract;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Utility;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;

namespace _Absorber.Infrastructure.Maps.Services
{
    [UsedImplicitly]
    [AbsLog]
    public class StreetViewService : IService<StreetViewDefinition>
    {
        #region Logger

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy =
            new(ZLog.GetLogger<StreetViewService>);

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only recreate the logger if it was already created (i.e., after a domain reload)
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new System.Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<StreetViewService>);
        }
        
        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        #endregion
        
        public _Absorber.Core.Maps.Locatable.LocatableUtils.IMapLocatableImageUrlBuilder UrlBuilder { get; private set; }
        
        /// <summary>
        /// The attribute targets the backing field, which keeps the definition out of
        /// serialization.
        /// </summary>
        [field: System.NonSerialized]
        public StreetViewDefinition Definition { get; set; }

        public UniTask InitializeService(StreetViewDefinition definition, CancellationToken token = default)
        {
            Definition = definition;
            UrlBuilder = new GoogleStreetViewImageUrlBuilder(definition);
            
            // NetworkManager.Singleton must exist before this runs; a host is both client and
            // server, so networkType becomes Client | Server.
            var networkType = Unity.Netcode.NetworkManager.Singleton.IsClient ? ServiceAccessType.Client : ServiceAccessType.None;
            networkType |= Unity.Netcode.NetworkManager.Singleton.IsServer ? ServiceAccessType.Server : ServiceAccessType.None;
            
            // HasFlag needs every bit in networkType: a host whose ServiceAccess is Client alone
            // gets ConfigError, while Client | Server gives RequestSuccess.
            State = definition.ServiceAccess.HasFlag(networkType) ? ServiceState.RequestSuccess : ServiceState.ConfigError;

            return UniTask.CompletedTask;
        }

        #region IService

        public int Priority { get; set; }
        private ServiceState _state;

        public ServiceState State
        {
            get => _state;
            set
            {
                // Repeat assignments of the same state, such as re-initializing with an unchanged
                // result, raise no StateChanged.
                if (value == _state)
                    return;

                _state = value;
                StateChanged?.Invoke(Definition, _state);
            }
        }

        public event System.Action<ServiceDefinition, ServiceState> StateChanged;

        #endregion
    }
}
