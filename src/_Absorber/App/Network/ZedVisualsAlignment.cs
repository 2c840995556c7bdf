/*
 * Shows a shared visual of a tracked rig to all peers and lets one client take ownership so the
 * visual follows its rig. Awake hides the mesh and disables the position and rotation followers.
 * Gaining ownership enables the followers and loses them again when ownership is lost. A
 * ToggleTetheredMap UI event either sets visibility directly, when this peer is the owning host,
 * or sends a server RPC asking for ownership. The owner publishes the rig's active state every 500
 * ms through an owner-written network variable, which drives the mesh on every peer. A job parents
 * the object's transform to the scene's world container. On a client disconnect, the server clears
 * ownership if that client held it.
 */
using System;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Jobs.UpdateJobs;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.App.Network
{
    [RequireComponent(typeof(NetworkObjectOwnershipManager))]
    public class ZedVisualsAlignment : SerializedNetworkBehaviour
    {
        [SerializeField] private GameObject zedRig;
        [SerializeField] private GameObject visualsInstance;
        private MatchPosition _matchPosition;
        private MatchRotation _matchRotation;

        [SerializeField] GameObject mesh;

        /// <summary>
        /// Replicated visibility of the mesh. Everyone can read it; only the owner can write it.
        /// </summary>
        NetworkVariable<bool> _isZedVisible = new(false, NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission.Owner);


        /// <summary>
        /// Client id that was granted ownership through the RPC. Zero means no client has claimed
        /// it.
        /// </summary>
        private ulong ownerId = 0;
        
        /// <summary>
        /// Both followers must be present on visualsInstance, or the lines below throw.
        /// </summary>
        void Awake()
        { 
            _matchPosition = visualsInstance.GetComponent<MatchPosition>();
            _matchRotation = visualsInstance.GetComponent<MatchRotation>();
            _matchPosition.enabled = false;
            _matchRotation.enabled = false;
            mesh.SetActive(false);
        }

        /// <summary>
        /// Must run after Awake, since it uses the cached followers. Position follows the rig with
        /// no offset, and rotation follows with the X axis zeroed.
        /// </summary>
        public void RegisterZed(Transform zedComponent)
        {
            zedRig = zedComponent.gameObject;
            _matchPosition.SetTarget(zedRig.transform, Vector3.zero);
            _matchRotation.SetTarget(zedRig.transform, ZeroedAxis.X, true);
        }

        /// <summary>
        /// A host that owns the object sets visibility directly. A pure client requests ownership
        /// instead. Any other server does nothing.
        /// </summary>
        private void ActivateAndOwnZed(AbsorberUIEventData eventData)
        {
            if (IsOwner && IsHost)
            {
                _isZedVisible.Value = true;
            }else if (!IsServer)
            {
                GetOwnership_ServerRPC(NetworkManager.Singleton.LocalClientId);
            }
        }

        [ServerRpc(RequireOwnership = false)]
        void GetOwnership_ServerRPC(ulong clientId, ServerRpcParams rpcParams = default)
        {
            // The claimed id must match the actual sender, so a client cannot request ownership on
            // behalf of another.
            var senderId = rpcParams.Receive.SenderClientId;
            if (clientId != senderId) return;
            // Ownership is granted only when nobody holds a claim and this server is not a host.
            // The first valid request then wins.
            if (ownerId == 0 && !IsHost)
            {
                NetworkObject.ChangeOwnership(senderId);
                ownerId = senderId;
            }
        }


        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.onClientDisconnectCallback.AddListener(Singleton_OnClientDisconnectCallback);
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.ToggleTetheredMap, ActivateAndOwnZed);
            _isZedVisible.OnValueChanged += ZedRenderStatusUpdate;
            // Applies the current replicated value once, because OnValueChanged fires only on
            // later changes.
            ZedRenderStatusUpdate(_isZedVisible.Value, _isZedVisible.Value);
            AwaitSceneLoad().Forget();
            MatchRenderState().Forget();
        }

        private void Singleton_OnClientDisconnectCallback(ulong clientId)
        {
            if (!IsServer) return;
            // ownerId is zero when no client holds a claim, so there is nothing to clear.
            if(ownerId == 0) return;
            
            if (clientId == ownerId)
            {
                NetworkObject.RemoveOwnership();
                ownerId = 0;
            }
        }

        /// <summary>
        /// Waits until the scene manager and its WorldContainer exist, then registers a job that
        /// makes this transform inherit the container's transform. The registration is withdrawn in
        /// OnNetworkDespawn.
        /// </summary>
        async UniTaskVoid AwaitSceneLoad()
        {
            await UniTask.WaitUntil(() => MonoBehaviourSingleton<AbsorberSceneManager>.Instance != null,
                PlayerLoopTiming.Update);
            await UniTask.WaitUntil(() => MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer != null,
                PlayerLoopTiming.Update);
            JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler.Register<InheritTransform, Core.Jobs.Structs.InheritTransformJobElement>(
            this, new Core.Jobs.Structs.InheritTransformJobElement()
            {
                Child = transform,
                Parent = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.WorldContainer.transform
            });
        }

        async UniTaskVoid MatchRenderState()
        {
            // A dedicated server renders nothing and skips the loop. Hosts and clients run it.
            if (IsServer && !IsHost) return;
            await UniTask.Delay(500, false, PlayerLoopTiming.Update);
            while (IsSpawned)
            {
                // The owner publishes whether its rig is active. Non-owners reapply the replicated
                // value every 500 ms, which keeps the mesh in step even if a change event was
                // missed.
                if (IsOwner)
                {
                    if(zedRig != null)
                        _isZedVisible.Value = zedRig.activeInHierarchy;
                }
                else
                {
                    ZedRenderStatusUpdate(_isZedVisible.Value, _isZedVisible.Value);
                }

                await UniTask.Delay(500, false, PlayerLoopTiming.Update);
            }
        }

        public override void OnNetworkDespawn()
        {
            AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.onClientDisconnectCallback.RemoveListener(Singleton_OnClientDisconnectCallback);
            _isZedVisible.OnValueChanged -= ZedRenderStatusUpdate;
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.ToggleTetheredMap,
                ActivateAndOwnZed);
            // Hides the mesh on despawn, whatever the last replicated value was.
            ZedRenderStatusUpdate(false, false);
            JobIt.Runtime.Impl.JobScheduler.UpdateJobScheduler.Withdraw<
                InheritTransform, Core.Jobs.Structs.InheritTransformJobElement>(this);
            _matchPosition.enabled = false;
            _matchRotation.enabled = false;
            base.OnNetworkDespawn();
        }

        private void ZedRenderStatusUpdate(bool previousValue, bool newValue)
        {
            mesh.SetActive(newValue);
        }

        public override void OnGainedOwnership()
        {
            base.OnGainedOwnership();
            _matchPosition.enabled = true;
            _matchRotation.enabled = true;
            // On gaining ownership, the last bool attached to the ToggleTetheredMap event, if any,
            // becomes the visibility.
            if (MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.TryGetMetadata(EventUIType.ToggleTetheredMap, out var data) &&
                data.Data is bool visibilityFlag)
            {
                _isZedVisible.Value = visibilityFlag;
            }
        }

        public override void OnLostOwnership()
        {
            base.OnLostOwnership();
            _matchPosition.enabled = false;
            _matchRotation.enabled = false;
        }
    }
}
