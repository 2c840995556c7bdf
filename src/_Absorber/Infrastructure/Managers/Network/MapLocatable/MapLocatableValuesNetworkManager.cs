/*
 * Keeps one selected map locatable in a server-written network variable and mirrors four
 * per-locatable UI values across peers: video state, video window, context menu and POV screen
 * rotation. Clients ask the server to set or clear the selection through RPCs. Each change of the
 * selection runs OnLocatableSelected on every peer, which unbinds the previous locatable, waits
 * for the new one to resolve and finish building, and then binds its cached values. While a
 * locatable is bound, changes to its cached values go to the matching *_Rpc handlers. Changes to
 * the four network variables are written back into that locatable's cached values only when their
 * InstanceGuid matches. The bind and unbind paths share _registered and the cached-value fields,
 * so the old selection must be unbound before a new one is bound.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Cysharp.Threading.Tasks;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    // Manages network variables for map locatables.
    [AbsLog]
    public partial class MapLocatableValuesNetworkManager : AbsorberNetworkSingleton<MapLocatableValuesNetworkManager>
    {
        #region Network Variables and Fields

        /// <summary>
        /// Written only by the server-side RPCs below; a reference whose NetworkObjectId is 0 means
        /// nothing is selected.
        /// </summary>
        [NonSerialized] private readonly NetworkVariable<NetworkObjectReference> _selectedMapLocatable = new ();
        /// <summary>
        /// Each of these four variables holds the latest value for one locatable, tagged with its
        /// InstanceGuid, and each is consumed by UpdateLocatableValue.
        /// </summary>
        [NonSerialized] private readonly NetworkVariable<UnifiedVideoState> _unifiedVideoState = new ();
        [NonSerialized] private readonly NetworkVariable<VideoWindowState> _videoWindowState = new ();
        [NonSerialized] private readonly NetworkVariable<ContextMenuState> _contextMenuOpen = new ();
        [NonSerialized] private readonly NetworkVariable<PovScreenRotation> _selectedPovScreenRotation = new ();

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by UpdateSelectedLocatable; the cached-value fields below belong to this locatable
        /// and are nulled when it is unbound.
        /// </summary>
        [NonSerialized] private UniversalMapLocatable _selectedLocatable;
        /// <summary>
        /// Cancelling this stops the pending bind of an older selection once a newer selection
        /// arrives.
        /// </summary>
        [NonSerialized] private CancellationTokenSource _updateSelectedSource;
        [NonSerialized] private CachedValue<UnifiedVideoState> _unifiedVideoStateCachedValue;
        [NonSerialized] private CachedValue<VideoWindowState> _videoWindowCachedValue;
        [NonSerialized] private CachedValue<PovScreenRotation> _povScreenRotationCachedValue;
        [NonSerialized] private CachedValue<ContextMenuState> _contextMenuStateCachedValue;
        /// <summary>
        /// Set while the handlers are subscribed to the cached values, so they are added and
        /// removed at most once.
        /// </summary>
        [NonSerialized] private bool _registered;

        #endregion

        #region NetworkBehaviour Methods

        // Called when the network object is spawned, registers value change events.
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // All four value variables share the generic UpdateLocatableValue handler, and
            // OnNetworkDespawn must remove each one with the same method.
            _selectedMapLocatable.OnValueChanged += OnLocatableSelected;
            _unifiedVideoState.OnValueChanged += UpdateLocatableValue;
            _selectedPovScreenRotation.OnValueChanged += UpdateLocatableValue;
            _videoWindowState.OnValueChanged += UpdateLocatableValue;
            _contextMenuOpen.OnValueChanged += UpdateLocatableValue;
        }

        // Called when the network object is despawned, deregisters value change events.
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _selectedMapLocatable.OnValueChanged -= OnLocatableSelected;
            _unifiedVideoState.OnValueChanged -= UpdateLocatableValue;
            _selectedPovScreenRotation.OnValueChanged -= UpdateLocatableValue;
            _videoWindowState.OnValueChanged -= UpdateLocatableValue;
            _contextMenuOpen.OnValueChanged -= UpdateLocatableValue;
        }

        #endregion

        #region Selectable Locatable

        // Registers a selected locatable.
        public void RegisterSelectedLocatable(UniversalMapLocatable mapLocatable)
        {
            // Only a spawned NetworkObject can travel as a NetworkObjectReference, so locatables
            // without one, or not yet spawned, are ignored.
            if (!mapLocatable.TryGetComponent(out NetworkObject no) || !no.IsSpawned)
            {
                return;
            }
            RegisterSelected_Rpc(no);
        }

        // RPC to register a selected locatable.
        [Rpc(SendTo.Server, RequireOwnership = false, DeferLocal = true)]
        private void RegisterSelected_Rpc(NetworkObjectReference owner)
        {
            // Any client may call this, so the server checks that the reference resolves to an
            // object carrying a UniversalMapLocatable before it writes the selection.
            if (!owner.TryGet(out NetworkObject no) || !no.TryGetComponent(out UniversalMapLocatable _))
            {
                Logger.Error(this, "Got an invalid network object as reference for follow target!");
                return;
            }

            // Writing the variable raises OnLocatableSelected on every peer, the server included.
            _selectedMapLocatable.Value = owner;
        }

        // Clears the selected locatable.
        public void ClearSelectedLocatable(UniversalMapLocatable mapLocatable)
        {
            if (!mapLocatable.TryGetComponent(out NetworkObject no) || !no.IsSpawned)
            {
                return;
            }

            // The RPC is sent only while this manager is itself spawned.
            if (IsSpawned)
            {
                ClearSelectableLocatable_ServerRpc(no);
            }
        }

        // RPC to clear the selected locatable.
        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void ClearSelectableLocatable_ServerRpc(NetworkObjectReference owner)
        {
            // A NetworkObjectId of 0 is the empty reference, which has no selection to clear.
            if (!IsSpawned || owner.NetworkObjectId == 0)
            {
                return;
            }

            // Only the currently selected object can clear the selection. For example, if the
            // selection moves from A to B before A's clear arrives, B stays selected.
            if (!owner.Equals(_selectedMapLocatable.Value))
            {
                return;
            }

            _selectedMapLocatable.Value = default;
        }

        #endregion

        #region Select Locatable

        // Updates state when a locatable is selected.
        private void OnLocatableSelected(NetworkObjectReference previousValue, NetworkObjectReference newValue)
        {
            // Always deregister cached value updates when selection changes
            if (_selectedLocatable != null)
            {
                // Close menu
                _contextMenuStateCachedValue ??= new CachedValue<ContextMenuState>();
                // Closes the previous locatable's menu by copying the struct, tagging it with that
                // locatable's InstanceGuid and storing it with open set to false. After an earlier
                // unbind this field is null while _selectedLocatable still holds the old
                // locatable, so the ??= above creates a fresh CachedValue instead of dereferencing
                // null.
                ContextMenuState state = _contextMenuStateCachedValue.LastKnownValue;
                state.InstanceGuid = _selectedLocatable.InstanceGuid;
                state.open = false;
                _contextMenuStateCachedValue.LastKnownValue = state;

                // The closed state is stored before unsubscribing, while the menu handler is still
                // attached to the cached value.
                DeregisterCachedValueUpdates();
            }

            // Cancel any pending update operation
            _updateSelectedSource?.Cancel();
            // Each selection gets its own token source, so a newer selection cancels the wait of
            // the older one and the older one cannot bind afterwards.
            _updateSelectedSource = new CancellationTokenSource();

            // An empty reference means the selection was cleared. The previous locatable has
            // already been unbound above, so nothing remains to do.
            if (newValue.NetworkObjectId == 0)
            {
                return;
            }

            UpdateSelectedLocatable(newValue, _updateSelectedSource.Token).Forget();
        }

        // Updates the selected locatable.
        private async UniTaskVoid UpdateSelectedLocatable(NetworkObjectReference newValue, CancellationToken cancellationToken)
        {
            NetworkObject no = null;
            // On a client the reference may not resolve until the object has spawned locally, so
            // the check is polled each frame until it succeeds or the token is cancelled.
            await UniTask.WaitUntil(() => newValue.TryGet(out no), cancellationToken: cancellationToken);
            if (cancellationToken.IsCancellationRequested || no == null)
            {
                return;
            }

            UniversalMapLocatable locatable = no.GetComponent<UniversalMapLocatable>();
            
            // The cached values below are fetched only after the locatable reports IsFullyBuilt.
            await UniTask.WaitUntil(() => locatable.IsFullyBuilt, cancellationToken: cancellationToken);
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            
            _selectedLocatable = locatable;
            _unifiedVideoStateCachedValue = _selectedLocatable.GetOrCreateMapLocatableCachedValue<UnifiedVideoState>();
            _povScreenRotationCachedValue = _selectedLocatable.GetOrCreateMapLocatableCachedValue<PovScreenRotation>();
            _contextMenuStateCachedValue = _selectedLocatable.GetOrCreateMapLocatableCachedValue<ContextMenuState>();
            _videoWindowCachedValue = _selectedLocatable.GetOrCreateMapLocatableCachedValue<VideoWindowState>();
            
            // Opens the new locatable's menu using the same copy, tag and store steps as the close
            // in OnLocatableSelected, but with open set to true. The handlers are subscribed only
            // after this write.
            ContextMenuState state = _contextMenuStateCachedValue.LastKnownValue;
            state.InstanceGuid = _selectedLocatable.InstanceGuid;
            state.open = true;
            _contextMenuStateCachedValue.LastKnownValue = state;

            RegisterCachedValueUpdates();
        }

        #endregion

        #region KeyValue

        // Registers cached value updates.
        private void RegisterCachedValueUpdates()
        {
            if (_registered)
            {
                return;
            }

            _registered = true;
            // Each local change to a bound cached value is forwarded through the matching *_Rpc
            // method.
            _unifiedVideoStateCachedValue.OnValueChanged += UpdateUnifiedVideoState_Rpc;
            _povScreenRotationCachedValue.OnValueChanged += UpdatePOVScreenRotation_Rpc;
            _videoWindowCachedValue.OnValueChanged += UpdateVideoWindowState_Rpc;
            _contextMenuStateCachedValue.OnValueChanged += UpdateMenuShown_Rpc;
        }

        // Deregisters cached value updates.
        private void DeregisterCachedValueUpdates()
        {
            if (!_registered)
            {
                return;
            }

            _registered = false;
            _unifiedVideoStateCachedValue.OnValueChanged -= UpdateUnifiedVideoState_Rpc;
            _povScreenRotationCachedValue.OnValueChanged -= UpdatePOVScreenRotation_Rpc;
            _videoWindowCachedValue.OnValueChanged -= UpdateVideoWindowState_Rpc;
            _contextMenuStateCachedValue.OnValueChanged -= UpdateMenuShown_Rpc;

            // Nulling the fields detaches this manager from the old locatable's cached values, and
            // the ??= in OnLocatableSelected relies on this null state.
            _unifiedVideoStateCachedValue = null;
            _povScreenRotationCachedValue = null;
            _videoWindowCachedValue = null;
            _contextMenuStateCachedValue = null;
        }
        
        // Updates the value of a map locatable if it exists.
        private void UpdateLocatableValue<T>(T oldValue, T value) where T : IEquatable<T>, ILocatableSpecificValue
        {
            // Nothing is written while no locatable is bound. For example, if the selected
            // InstanceGuid is 42, an incoming ContextMenuState tagged 7 is ignored and one tagged
            // 42 is written into the locatable's cached value.
            if (_selectedLocatable != null && value.InstanceGuid == _selectedLocatable.InstanceGuid)
            {
                _selectedLocatable.UpdateMapLocatableCachedValue(value);
            }
        }

        #endregion

        #region Logger

        private static ILogger Logger => _loggerLazy.Value;
        /// <summary>
        /// The logger is created on first use of Logger.
        /// </summary>
        private static System.Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<MapLocatableValuesNetworkManager>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // SubsystemRegistration runs at the start of play before scenes load. Replacing an
            // already-used lazy makes the next Logger access fetch a new logger, because static
            // fields can outlive a play session when domain reload is disabled.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<MapLocatableValuesNetworkManager>());
            }
        }

        #endregion
    }

    #region Structs

    /// <summary>
    /// Video state of one locatable. INetworkSerializeByMemcpy sends it as raw bytes, so its fields
    /// must stay unmanaged value types. Equality compares both the state and InstanceGuid, so the
    /// same state tagged for another locatable counts as a different value.
    /// </summary>
    [Serializable]
    public struct UnifiedVideoState : INetworkSerializeByMemcpy, IEquatable<UnifiedVideoState>, ILocatableSpecificValue
    {
        [SerializeField] public UnifiedVideoStates state;
        [SerializeField] public long instanceGuid;
        public long InstanceGuid
        {
            get => instanceGuid;
            set => instanceGuid = value;
        }

        /// <summary>
        /// default(UnifiedVideoState) bypasses this constructor and zeroes the fields instead.
        /// </summary>
        public UnifiedVideoState()
        {
            state = UnifiedVideoStates.Default;
            instanceGuid = 0;
        }

        public bool Equals(UnifiedVideoState other)
        {
            return state == other.state && InstanceGuid == other.InstanceGuid;
        }

        public override bool Equals(object obj)
        {
            return obj is UnifiedVideoState other && Equals(other);
        }

        public override int GetHashCode()
        {
            // Values that are equal under Equals always share the same state, so hashing on the
            // state alone stays consistent with Equals.
            return (int)state;
        }
    }

    /// <summary>
    /// Rotation of a locatable's POV screen, following the same memcpy and InstanceGuid equality
    /// rules; the constructor starts it at the identity rotation.
    /// </summary>
    [Serializable]
    public struct PovScreenRotation : INetworkSerializeByMemcpy, IEquatable<PovScreenRotation>, ILocatableSpecificValue
    {
        [SerializeField] public Quaternion rotation;
        [SerializeField] public long instanceGuid;
        public long InstanceGuid
        {
            get => instanceGuid;
            set => instanceGuid = value;
        }

        public PovScreenRotation()
        {
            rotation = Quaternion.identity;
            instanceGuid = 0;
        }

        public bool Equals(PovScreenRotation other)
        {
            // Quaternion.Equals compares the components exactly, unlike Quaternion ==, which
            // tolerates tiny differences.
            return rotation.Equals(other.rotation) && InstanceGuid == other.InstanceGuid;
        }

        public override bool Equals(object obj)
        {
            return obj is PovScreenRotation other && Equals(other);
        }

        public override int GetHashCode()
        {
            return rotation.GetHashCode();
        }
    }

    /// <summary>
    /// Open flag of a locatable's video window, following the same memcpy and InstanceGuid equality
    /// rules.
    /// </summary>
    [Serializable]
    public struct VideoWindowState : INetworkSerializeByMemcpy, IEquatable<VideoWindowState>, ILocatableSpecificValue
    {
        [SerializeField] public bool videoWindowOpen;
        [SerializeField] public long instanceGuid;
        public long InstanceGuid
        {
            get => instanceGuid;
            set => instanceGuid = value;
        }

        public VideoWindowState()
        {
            videoWindowOpen = false;
            instanceGuid = 0;
        }

        public bool Equals(VideoWindowState other)
        {
            return videoWindowOpen == other.videoWindowOpen && InstanceGuid == other.InstanceGuid;
        }

        public override bool Equals(object obj)
        {
            return obj is VideoWindowState other && Equals(other);
        }

        public override int GetHashCode()
        {
            return videoWindowOpen.GetHashCode();
        }
    }

    /// <summary>
    /// Open flag of a locatable's context menu; OnLocatableSelected stores it closed for the old
    /// locatable and UpdateSelectedLocatable stores it open for the new one.
    /// </summary>
    [Serializable]
    public struct ContextMenuState : INetworkSerializeByMemcpy, IEquatable<ContextMenuState>, ILocatableSpecificValue
    {
        [SerializeField] public bool open;
        [SerializeField] public long instanceGuid;
        public long InstanceGuid
        {
            get => instanceGuid;
            set => instanceGuid = value;
        }

        public ContextMenuState()
        {
            open = false;
            instanceGuid = 0;
        }

        public bool Equals(ContextMenuState other)
        {
            return open == other.open && InstanceGuid == other.InstanceGuid;
        }

        public override bool Equals(object obj)
        {
            return obj is ContextMenuState other && Equals(other);
        }

        public override int GetHashCode()
        {
            return open.GetHashCode();
        }
    }

    #endregion
}
