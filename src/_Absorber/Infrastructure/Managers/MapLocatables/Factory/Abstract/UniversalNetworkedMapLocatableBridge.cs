/*
 * Carries a map locatable's identity over the network: blueprint id, dynamic flag, name, device id
 * and instance id live in NetworkVariables. The setters write the variables once spawned and
 * otherwise stash the value in the _init fields, which the server copies into the variables during
 * OnNetworkSpawn. Clients instead wait in BuildAfterDelay until spawn has finished, the map is
 * loaded and properties have arrived, then build the object locally from the synced values.
 * Despawn resets the stash, the listeners and the name so the same object can be spawned again.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.AbsorberApp.ToolBox;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Collections;
using Unity.Mathematics;
using Unity.Netcode;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract
{
    [RequireComponent(typeof(UniversalMapLocatable))]
    [RequireComponent(typeof(LocationMapServiceSync))]
    [AbsLog("")]
    public class UniversalNetworkedMapLocatableBridge : AbsNetworkBehaviour
    {
        /// <summary>
        /// FixedString64Bytes holds at most 61 UTF-8 bytes, which bounds both the name and the
        /// device id.
        /// </summary>
        private readonly NetworkVariable<FixedString64Bytes> _locatableName = new();
        private readonly NetworkVariable<UnityNetcodePerformanceTools.NetcodeTypes.GuidNetcode>
            _blueprintGuid = new();

        private readonly NetworkVariable<FixedString64Bytes> _deviceId = new();

        private readonly NetworkVariable<bool>
            _isDynamicBlueprint = new();

        private readonly NetworkVariable<long> _locatableGuid = new(writePerm: NetworkVariableWritePermission.Server);
        /// <summary>
        /// Pre-spawn stash. Guid.Empty, null, the empty string and 0 are the unset markers, so
        /// stashing one of those values before spawn has the same effect as not setting it.
        /// </summary>
        private Guid _initBlueprintGuid = Guid.Empty;
        private bool? _initIsDynamicBlueprint = null;
        private string _initLocatableName = string.Empty;
        private string _initDeviceId = string.Empty;
        private long _instanceGuid = 0;
        /// <summary>
        /// Set by OnNetworkPostSpawn and cleared on despawn; BuildAfterDelay waits on it.
        /// </summary>
        private bool _postSpawn = false;


        [SerializeField] private UniversalMapLocatable owner;
        /// <summary>
        /// Yields the blueprint guid as text; assignments are discarded.
        /// </summary>
        public string BlueprintName { get => _blueprintGuid?.Value.ToString(); set { } }

        /// <summary>
        /// Before spawn this is the stashed id; after spawn it is the synced one.
        /// </summary>
        public long GetGuid 
        { 
            get
            {
                if (!IsSpawned) return _instanceGuid;
                return _locatableGuid.Value;
            }
        }

        public UniversalMapLocatable Owner => owner;
        [SerializeField] private LocationMapServiceSync mapSync;

        /// <summary>
        /// All five setters follow this pattern: write the live variable when spawned, otherwise
        /// stash the value.
        /// </summary>
        public void SetInstanceGuid(long guid)
        {
            if (IsSpawned)
                _locatableGuid.Value = guid;
            else
                _instanceGuid = guid;
        }

        public void SetBlueprintGuid(Guid blueprintGuid)
        {
            if (IsSpawned)
                _blueprintGuid.Value = blueprintGuid;
            else
                _initBlueprintGuid = blueprintGuid;
        }

        public void SetBlueprintDynamic(bool dynamic)
        {
            if (IsSpawned)
                _isDynamicBlueprint.Value = dynamic;
            else
                _initIsDynamicBlueprint = dynamic;
        }

        public void SetLocatableName(string locatableName)
        {
            if (IsSpawned)
                _locatableName.Value = locatableName;
            else
                _initLocatableName = locatableName;
        }

        public void SetDeviceId(string id)
        {
            if (IsSpawned)
                _deviceId.Value = id;
            else
                _initDeviceId = id;
        }

        /// <summary>
        /// Always routed through the server, which applies the count to the owner's properties.
        /// </summary>
        public void SetNumberOfUnits(int unitNumber)
        {
            SetNumberOfUnits_ServerRPC(unitNumber);
        }
        
        [Rpc(SendTo.Server)]
        private void SetNumberOfUnits_ServerRPC(int unitNumber)
        {
            var count = new MapLocatableCountProperty { Count = unitNumber };
            owner.LocatableProperties.UpdateValueOfProperty(count);
        }

        protected override void OnNetworkPostSpawn()
        {
            base.OnNetworkPostSpawn();
            _postSpawn = true;
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            owner.RegisterMapLocatableComponent(this);
            if (IsServer)
            {
                // The server first resets every variable to its default, so values from an earlier
                // spawn of the same object do not carry over. It then assigns the instance id and,
                // further down, the stashed values.
                _blueprintGuid.Value = Guid.Empty;
                _isDynamicBlueprint.Value = false;
                _locatableGuid.Value = 0;
                _locatableName.Value = "";
                _deviceId.Value = "";

                // 0 means no id was stashed, so a random long id is generated.
                if (_instanceGuid == 0)
                    _instanceGuid = ConversionHelper.GetRandomLongGuid();

                _locatableGuid.Value = _instanceGuid;
            }

            // On clients the variable already holds the server's value when OnNetworkSpawn runs,
            // so both sides start from the same id.
            owner.InstanceGuid = _locatableGuid.Value;
            // Later id and name changes come through these handlers, which also rename the
            // GameObject on every peer.
            _locatableGuid.OnValueChanged += OnGuidChanged;
            _locatableName.OnValueChanged += OnNameChanged;

            if (!IsServer)
            {
                // Clients build asynchronously and skip the stash handling below, which only the
                // server applies.
                BuildAfterDelay(despawnCancellationToken).Forget();
                return;
            }

            if (_initBlueprintGuid != Guid.Empty)
                _blueprintGuid.Value = _initBlueprintGuid;

            if (_initIsDynamicBlueprint.HasValue)
                _isDynamicBlueprint.Value = _initIsDynamicBlueprint.Value;

            // An empty stash falls back to the GameObject's own name.
            _locatableName.Value = _initLocatableName != string.Empty
                ? _initLocatableName
                : owner.gameObject.name;

            if (_initDeviceId != string.Empty)
                _deviceId.Value = _initDeviceId;
        }

        public void TeleportMapLocatable(Location location)
        {
            var netLocation = location.ToNetworkLocation();
            TeleportMapLocatable_ServerRPC(netLocation);
        }
        
        public void RotateMapLocatable(Quaternion localRotation)
        {
            RotateMapLocatable_ServerRpc(localRotation);
        }

        private void OnGuidChanged(long previousValue, long newValue)
        {
            owner.InstanceGuid = newValue;
        }

        private void OnNameChanged(FixedString64Bytes previousValue, FixedString64Bytes newValue)
        {
            gameObject.name = newValue.ToString();
        }

        /// <summary>
        /// Runs on clients only. Each wait is tied to the despawn token, so despawning the object
        /// ends the method before it builds anything.
        /// </summary>
        private async UniTaskVoid BuildAfterDelay(CancellationToken token)
        {
            await UniTask.WaitUntil(() => _postSpawn, cancellationToken: token);
            await UniTask.WaitUntil(() => ActiveMap.IsValidAndLoaded, cancellationToken: token);
            // Waits 60 / tick rate frames using integer division: a 30 Hz tick rate gives 2
            // frames, 60 Hz gives 1, and anything above 60 gives 0.
            await UniTask.DelayFrame(60 / (int)NetworkManager.Singleton.NetworkTickSystem.ServerTime.TickRate,
                cancellationToken: token);

            if (token.IsCancellationRequested) return;

            // Only device locatables receive the synced device id.
            if (owner is UniversalDevice universalDevice)
            {
                var deviceId = _deviceId.Value;
                var id = deviceId.ConvertToString();
                universalDevice.DeviceId = id;
            }

            var nameValue = _locatableName.Value;
            var locatableName = nameValue.ConvertToString();
            // The location is read from the map sync component after the waits, not at spawn time.
            var location = mapSync.CurrentLocation.ToLocation();
            var blueprintGuid = _blueprintGuid.Value;
            var isDynamic = _isDynamicBlueprint.Value;
            var identifier = new BlueprintIdentifier(blueprintGuid);

            // Can't build the devices that have no properties
            await UniTask.WaitUntil(() => owner.LocatableProperties.UpdateCount > 0, cancellationToken: token);
            if (token.IsCancellationRequested) return;

            // Dynamic blueprints are built from the feature stored in the owner's properties. All
            // others are built by the factory from the blueprint id and the synced name.
            if (isDynamic)
            {
                MapLocatableActiveFeatureProperty property = null;
                // The lambda's call writes the out variable captured from this method, so property
                // holds the found value once the wait ends.
                await UniTask.WaitUntil(
                    () => owner.LocatableProperties.TryGetValueOfProperty(out property),
                    cancellationToken: token);
                
                if (token.IsCancellationRequested || property == null)
                    return;
                
                ActiveVectorNetworkManager.Instance.Client_BuildFeature(owner, property.Feature.Value, location);
            }
            else
            {
                await MapLocatableFactory.Instance.BuildFromNetwork(owner, identifier, location, locatableName);
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _postSpawn = false;

            // Only clients remove the device here, using the synced device id, which is read
            // before anything is reset.
            if (!IsServer)
            {
                var deviceId = _deviceId.Value;
                var id = deviceId.ConvertToString();
                if (DeviceManager.Instance != null)
                    DeviceManager.Instance.RemoveDeviceById(id);
            }

            // Every peer unregisters the locatable from the location service, provided the service
            // still exists.
            if (LocationMapService.Instance != null) LocationMapService.Instance.UnregisterLocatable(owner);
            // The stash is cleared so a respawn of this same object starts from unset values.
            _initBlueprintGuid = Guid.Empty;
            _initIsDynamicBlueprint = null;
            _initLocatableName = "";
            _initDeviceId = "";
            _instanceGuid = 0;
            // Assigning null removes every handler on these variables, not only the ones added in
            // OnNetworkSpawn.
            _blueprintGuid.OnValueChanged = null;
            _isDynamicBlueprint.OnValueChanged = null;
            _locatableGuid.OnValueChanged = null;
            _locatableName.OnValueChanged = null;
            _deviceId.OnValueChanged = null;
            // While despawned, the object is named after the owner's type followed by " Skeleton".
            gameObject.name = $"{owner.GetType().ToString()} Skeleton";
        }

        /// <summary>
        /// Any client may call this. DeferLocal makes a call that starts on the server itself run
        /// on the next frame instead of immediately.
        /// </summary>
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void TeleportMapLocatable_ServerRPC(NetworkLocation location)
        {
            LocationMapService.Instance.UpdateLocation(owner, location.ToLocation());
        }
        
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void RotateMapLocatable_ServerRpc(Quaternion localRotation)
        {
            // Applies the rotation to the render container on the server side only.
            owner.RenderContainer.transform.localRotation = localRotation;
        }
    }
}
