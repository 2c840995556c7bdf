/*
 * Keeps a map pin at a device's reported home position and shares it over the network.
 * ProcessMessageUpdate publishes the altitude and caches the location on the owner. On the first
 * update it also builds the pin and records its NetworkObject in _homePinRef, then moves the pin
 * to the new location. Every peer starts AwaitHomePinSet on spawn and waits until that reference
 * resolves, so all peers hold the same pin object. On despawn the server destroys the pin and
 * clears both network variables.
 */
using System;
using System.Threading;
using _Absorber.Core.Devices;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Cysharp.Threading.Tasks;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using static UnityNetcodePerformanceTools.NetcodeTypes;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.HomePin
{
    public class DeviceHomePositionMessageReceiver : DeviceMessageReceiver<NetworkLocation, DeviceHomePositionMessageHandler>
    {
        [SerializeField] private MapLocatableFactoryBlueprint DeviceHomePinPrefab;
        [FormerlySerializedAs("DeviceHomePinPrefab")]
        [SerializeField] private MapLocatableFactoryBlueprint deviceHomePinPrefab;
        
        /// <summary>
        /// Written only by the server; peers resolve the pin object from it.
        /// </summary>
        private readonly NetworkAbsVariable<NetworkObjectReference> _homePinRef = new(writePerm: NetworkVariableWritePermission.Server);
        /// <summary>
        /// The altitude is sent as a half-precision float, so HomePinAlt returns a rounded value.
        /// </summary>
        private readonly NetworkAbsVariable<FloatNetcodeHalf> _homePinAlt = new(writePerm:NetworkVariableWritePermission.Server);
        private UniversalMapLocatable _homePin;
        
        protected override bool ServerUpdateOnly => true;
        
        public GameObject HomePin => _homePin == null ? null : _homePin.gameObject;
        public float HomePinAlt => _homePinAlt.Value.Value;
        
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            
            // Only the server destroys the pin; other peers just drop their reference.
            if (IsServer && _homePin != null && _homePin.gameObject != null)
            {
                MapLocatableManager.Instance.DestroyMapLocatable(_homePin);
            }
            
            _homePin = null;
            if (!IsServer) return;
            _homePinRef.Value = default;
            _homePinAlt.Value = default;
        }
        protected override void ProcessMessageUpdate(NetworkLocation previousValue, NetworkLocation newValue)
        {
            if (Owner == null) return;

            var homePinPosition = newValue.ToLocation();
            
            // Network variables are written only while the object is spawned.
            if (IsSpawned)
                _homePinAlt.Value = new FloatNetcodeHalf(homePinPosition.Altitude);
            
            Owner.UpdateMapLocatableCachedValue(new DeviceHomePositionValue(newValue));
          
            // Built on the first update. If the factory returns nothing, the next update tries
            // again.
            if (_homePin == null)
            {
                _homePin = MapLocatableFactory.Instance.BuildLocatable(
                    deviceHomePinPrefab, deviceHomePinPrefab.BlueprintName);
                
                if (_homePin == null) return;
                SetupHomePin(_homePin.GetComponent<NetworkObject>());
            }
            
            LocationMapService.Instance.UpdateLocation(_homePin, (NetworkLocation)homePinPosition);
        }
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            AwaitHomePinSet(despawnCancellationToken).Forget();
        }
        private async UniTask AwaitHomePinSet(CancellationToken token)
        {
            await UniTask.WaitUntil(() => IsSpawned, PlayerLoopTiming.LastUpdate, token);

            NetworkObject no = null;
            // Polls once per frame at LastUpdate until the reference resolves to an object.
            // Despawn cancels the wait through the token.
            await UniTask.WaitUntil(() => _homePinRef.Value.TryGet(out no), PlayerLoopTiming.LastUpdate, token);

            if (token.IsCancellationRequested || no == null)
            {
                return;
            }
            
            _homePin = no.GetComponent<UniversalMapLocatable>();
        }
        private void SetupHomePin(NetworkObject homePinRef)
        {
            // Without an owner the reference is never written, so peers in AwaitHomePinSet keep
            // waiting until despawn.
            if (Owner == null)
            {
                return;
            }
            
            _homePinRef.Value = homePinRef;
            homePinRef.GetComponent<UniversalNetworkedMapLocatableBridge>()
                .SetLocatableName($"{Owner.DeviceId}'s HomePin");
        }

        /// <summary>
        /// Wraps the location so the owner's cache holds it as its own value type.
        /// </summary>
        public readonly record struct DeviceHomePositionValue(NetworkLocation location);
    }
}
