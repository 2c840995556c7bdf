/*
 * Network behaviour that ties a receiver to its UniversalDevice and, once that device is built and
 * spawned, connects it to a DeviceMessageHandler. On the server, SetReceiverOwner sets the owner
 * directly, waits for spawn and writes the owner's NetworkObject into _ownerObject. Clients
 * resolve that reference in OnOwnerChange, both on spawn and after scene synchronisation. Both
 * paths meet in SetupFullyBuilt, which runs OnFullyBuilt now or when the device finishes building.
 * In the generic subclass, the server's handler feeds ReceiveMessage, which writes the converted
 * data to a network variable. Non-server peers react to that variable's changes through
 * ProcessMessageUpdate.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract
{
    [AbsLog("")]
    public abstract class DeviceMessageReceiver : SerializedNetworkBehaviour
    {
        /// <summary>
        /// This reference is the only way a client learns which device owns this receiver; the
        /// server writes it once the receiver is spawned.
        /// </summary>
        private readonly NetworkVariable<NetworkObjectReference> _ownerObject = new();
        private UniversalDevice _owner;
        
        protected DeviceMessageHandler MessageHandler;
        protected bool IsFullyBuilt;
        [HideInInspector] public Action OnValueChanged;
        
        protected abstract void OnFullyBuilt();
        protected abstract void ReceiveMessage(INetworkSerializable msg);
        
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DeviceMessageReceiver>);
        private static ILogger Logger => _loggerLazy.Value;
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) { _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<DeviceMessageReceiver>()); }
        }
        
        public UniversalDevice Owner
        {
            get => _owner;
            private set
            {
                if (value == null)
                {
                    Logger.Error(this, "Attempted to set null owner for DeviceMessageReceiver!");
                    return;
                }

                _owner = value;

                // When the device lives under a different root, it records this receiver's root
                // object as its message handler container.
                if (_owner.transform.root == transform.root) { return; }
                
                _owner.MessageHandlerContainer = transform.root.gameObject;
            }
        }
        
        /// <summary>
        /// Clears the built flag, resets the handler and forgets the owner, so a later spawn goes
        /// through the whole owner and build sequence again.
        /// </summary>
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            IsFullyBuilt = false;
            if(MessageHandler != null) { MessageHandler.OnReset(); }
            _owner = null;
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // The server sets the owner through SetReceiverOwner instead of through the replicated
            // reference.
            if(IsServer) { return; }
            // The client id argument is ignored, so 0 only triggers an immediate attempt with the
            // value already replicated at spawn.
            SetOwnerChanged(0);
            // Removing before adding keeps repeated spawns from attaching SetOwnerChanged more
            // than once.
            NetworkManager.Singleton.SceneManager.OnSynchronizeComplete -= SetOwnerChanged;
            NetworkManager.Singleton.SceneManager.OnSynchronizeComplete += SetOwnerChanged;
        }

        private void SetOwnerChanged(ulong clientId)
        {
            // Any earlier subscription is removed first, so repeated synchronisation events attach
            // the handler only once.
            _ownerObject.OnValueChanged -= OnOwnerChange;
            _ownerObject.OnValueChanged += OnOwnerChange;
            // The reference fails to resolve while it is still unset or its object is not spawned
            // locally; the OnValueChanged subscription above then catches the later value.
            if(!_ownerObject.Value.TryGet(out var ownerNetworkObject)) { return; }
            // OnOwnerChange reads only the new value, so the current value is passed for both
            // arguments.
            OnOwnerChange(_ownerObject.Value, _ownerObject.Value);
        }
        
        private void OnOwnerChange(NetworkObjectReference previousValue, NetworkObjectReference newValue)
        {
            if(!newValue.TryGet(out var ownerNetworkObject)) { return; }
            Owner = ownerNetworkObject.GetComponent<UniversalDevice>();
            SetupFullyBuilt();
        }
        
        public void SetReceiverOwner(UniversalDevice owner)
        {
            Owner = owner;
            SetupFullyBuilt();
            // The wait is tied to this object's destruction token, so a destroyed receiver stops
            // waiting.
            ServerAwaitSpawn(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private async UniTaskVoid ServerAwaitSpawn(CancellationToken token)
        {
            await UniTask.WaitUntil(() => IsSpawned, cancellationToken: token);
            // Only the server writes the reference, matching Netcode's default server-only write
            // permission for NetworkVariable.
            if(token.IsCancellationRequested || !IsServer) { return; }
            _ownerObject.Value = Owner.GetComponent<NetworkObject>();
        }

        private void SetupFullyBuilt()
        {
            if (Owner == null)
            {
                Logger.Error(this, "Owner is null or destroyed! Cannot set to fully built");
                return;
            }
            
            // An unbuilt device is waited on, with the remove-then-add keeping a single
            // subscription; a built one proceeds immediately.
            if (!Owner.IsFullyBuilt) { Owner.OnFullyBuilt -= OnFullyBuilt; Owner.OnFullyBuilt += OnFullyBuilt; }
            else { OnFullyBuilt(); }
        }
    }
    
    /// <summary>
    /// T is the replicated data struct and V the handler component that the server attaches to
    /// produce it.
    /// </summary>
    public abstract class DeviceMessageReceiver<T, V> : DeviceMessageReceiver where T : INetworkSerializable where V : DeviceMessageHandler
    {
        protected abstract void ProcessMessageUpdate(T previousValue, T newValue);
        
        [NonSerialized] protected NetworkAbsVariable<T> MessageDataNetworkVariable = new();
        /// <summary>
        /// Both CurrentData and MessageData read the same variable and return default(T) while the
        /// object is not spawned.
        /// </summary>
        public T CurrentData => IsSpawned ? MessageDataNetworkVariable.Value : default;
        /// <summary>
        /// When true, the server still runs ProcessMessageUpdate locally but does not publish the
        /// data, and clients skip their initial update.
        /// </summary>
        protected virtual bool ServerUpdateOnly => false;
        protected virtual bool MapDistanceFilter => true;
        public T MessageData => IsSpawned ? MessageDataNetworkVariable.Value : default; 
        
        /// <summary>
        /// Number of frames waited after spawn before the handler is set up; with the default 1,
        /// setup happens one frame later.
        /// </summary>
        protected virtual int FrameDelay => 1;
        
        /// <summary>
        /// Static fields of a generic class exist once per closed type, so each receiver type gets
        /// its own logger, named after its handler type V.
        /// </summary>
        private static readonly Lazy<ILogger> LoggerLazy = new(global::_Absorber.Core.Extensions.Logging.ZLog.GetLogger<V>);

        protected static ILogger Logger => LoggerLazy.Value;
        
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            // For a struct T, default(T) boxed is never null, so the value is reset to all-default
            // fields; for a reference T the default is null and the value is left alone.
            var clear = default(T);
            if(clear != null) { MessageDataNetworkVariable.Value = clear; }
        }

        protected override void ReceiveMessage(INetworkSerializable message)
        {
            if (message is T castMessage) { } 
            else
            {
                Logger.Error(this,$"{GetType()} is misconfigured and attempted to handle a INetworkSerializable struct it cannot process");
                return;
            }
            
            if (!IsFullyBuilt)
            { Logger.Error(this, $"{GetType()} is misconfigured and attempted to handle a INetworkSerializable struct it cannot process"); }

            
            // The server applies the update locally first, with the previously published value as
            // the old state.
            ProcessMessageUpdate(MessageDataNetworkVariable.Value, castMessage);
            
            if (ServerUpdateOnly || !IsSpawned) { return; }

            if (Owner == null)
            {
                Logger.Error(this, $"{GetType()} Received a message for a null or destroyed owner!");
                return;
            }
            
            // Data is published only when the map filter is off or the device lies within the
            // map's view bounds; otherwise clients keep the last published value.
            if (!MapDistanceFilter || MonoBehaviourSingleton<LocationMapService>.Instance.IsMapLocatableInViewBounds(Owner))
            { MessageDataNetworkVariable.Value = castMessage; }
        }

        protected override void OnFullyBuilt() { AwaitSpawn().Forget(); }
        
        private async UniTaskVoid AwaitSpawn()
        {
            // Guards against a second build notification starting another wait.
            if (IsFullyBuilt || Owner == null) { return; }
            
            // The linked source ends the wait when the device is destroyed or killed.
            var linkedSource = CancellationTokenSource.CreateLinkedTokenSource(Owner.destroyCancellationToken);
            Owner.OnKill += _ => { linkedSource.Cancel(); };
            
            // If spawn takes longer than five seconds, Timeout throws and the rest of this method
            // is skipped, leaving IsFullyBuilt false; cancellation also ends it by throwing.
            await UniTask.WaitUntil(() => IsSpawned, cancellationToken: linkedSource.Token).Timeout(TimeSpan.FromSeconds(5));
            // Setting the flag before the frame delay makes any OnFullyBuilt call during the delay
            // return early.
            IsFullyBuilt = true;
            
            for (var i = 0; i < FrameDelay; i++) { await UniTask.NextFrame(linkedSource.Token); }
            
            if(linkedSource.IsCancellationRequested || Owner == null) { return; }
            
            SetupHandler();
        }

        private void SetupHandler()
        {
            if (Owner == null)
            {
                Logger.Error(this, "Attempted to setup a handler on a null or destroyed owner!");
                return;
            }
            
            // Server branch: the local peer has the server's client id, which is also true on a
            // host.
            if (NetworkManager.Singleton.LocalClientId == NetworkManager.ServerClientId)
            {
                // An existing component is reused, so a handler placed on the prefab is kept
                // instead of duplicated.
                MessageHandler = TryGetComponent<V>(out var handler) ? handler : gameObject.AddComponent<V>();
                MessageHandler.InitMessageHandler(Owner);
                MessageHandler.OnMessageHandled += ReceiveMessage;
            }
            else
            {
                if (ServerUpdateOnly) { return; }
                // A client applies the value already replicated at setup once, passing it as both
                // old and new state.
                ProcessMessageUpdate(MessageDataNetworkVariable.Value, MessageDataNetworkVariable.Value);
            }

            // Only non-server peers subscribe to changes, since the server has already processed
            // each update in ReceiveMessage.
            if (IsServer) { return; }
            MessageDataNetworkVariable.OnValueChanged += ProcessMessageUpdate;
            // A second subscriber raises the parameterless OnValueChanged after each replicated
            // change.
            MessageDataNetworkVariable.OnValueChanged += ((_, _) => { OnValueChanged?.Invoke(); });
        }
    }
}
