/*
 * Picks one peer to show a target GameObject and an optional behaviour, and keeps them off
 * everywhere else. On spawn, every peer switches the target off one frame later. A host then names
 * client 0 as owner. A dedicated server names the first client to connect and, if that client
 * leaves, the first remaining one. The choice reaches clients through a client RPC, and only the
 * named client turns the target on, two frames later.
 */
using _Absorber.Core.Network.Utils;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Network;
using UnityEngine;
using UnityEngine.Serialization;
using Absorber;
using ZLogger;
using Cysharp.Threading.Tasks;

using Unity.Netcode;

namespace _Absorber.App.Interactable.Network
{
    /// <summary>
    /// When attached to a gameobject, will make sure only one instance of that object is active in the scene at once.
    /// </summary>
    public class SingleActiveOwner : SerializedNetworkBehaviour
    {
        [SerializeField]
        private GameObject target;
        
        [SerializeField]
        private MonoBehaviour targetBehavior;
        
        /// <summary>
        /// Client id that shows the target. On the dedicated-server path, 0 also means no owner
        /// assigned yet.
        /// </summary>
        private ulong _ownerId;
        private bool _isRenderOwner;

        public void Awake()
        {
            // Kept off until an owner is chosen.
            if (targetBehavior != null)
            {
                targetBehavior.enabled = false;
            }
        }
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            //Default incase it wasnt set before
            SetStateWithDelay().Forget();

            if (IsHost)
            {
                // On a host the local client id is 0, so the host becomes the only peer showing
                // the target.
                ClientRenderOwnerChange_ClientRPC(0);
                _ownerId = 0;
            }
            else if (IsServer)
            {
                NetworkManager.Singleton.OnClientConnectedCallback += Singleton_OnClientConnectedCallback;
                AbsorberNetworkManager.Instance.onClientDisconnectCallback.AddListener(Singleton_OnClientDisconnectCallback);
            }
            
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            
            target.SetActive(false);
            
            if (targetBehavior != null)
            {
                targetBehavior.enabled = false;
            }
            
            // Mirrors the spawn branch, so handlers are removed only where they were added.
            if (!IsHost && IsServer)
            {
                NetworkManager.Singleton.OnClientConnectedCallback -= Singleton_OnClientConnectedCallback;
                AbsorberNetworkManager.Instance.onClientDisconnectCallback.RemoveListener(Singleton_OnClientDisconnectCallback);
            }
        }

        private void Singleton_OnClientDisconnectCallback(ulong id)
        {
            var connected = NetworkManager.Singleton.ConnectedClientsIds;
            
            if (connected.Count == 0)
            {
                _ownerId = 0;
            } 
            else if (_ownerId == id)
            {
                // Example: owner 5 leaves while clients 3 and 7 remain. Whichever id is first in
                // ConnectedClientsIds, say 3, takes over.
                var newId = connected[0];
                _ownerId = newId;
                ClientRenderOwnerChange_ClientRPC(newId);
            }
        }

        private void Singleton_OnClientConnectedCallback(ulong id)
        {
            // Only the first client to connect while no owner is set gets chosen. Later clients
            // receive no RPC from here.
            if (_ownerId != 0) return;
            
            _ownerId = id;
            ClientRenderOwnerChange_ClientRPC(id);
        }

        [ClientRpc]
        private void ClientRenderOwnerChange_ClientRPC(ulong id)
        {
            _isRenderOwner = NetworkManager.Singleton.LocalClientId == id;

            if (_isRenderOwner)
            {
                // With two frames against the one-frame reset scheduled in OnNetworkSpawn, a reset
                // started in the same frame cannot switch the owner's target back off.
                SetStateWithDelay(true, 2).Forget();
            }
            else
            {
                target.SetActive(false);
                if (targetBehavior != null)
                {
                    targetBehavior.enabled = false;
                }
            }
        }


        private async UniTaskVoid SetStateWithDelay(bool status = false, int delay = 1)
        {
            await UniTask.DelayFrame(delay);
            target.SetActive(status);
            if (targetBehavior != null)
            {
                targetBehavior.enabled = status;
            }
        }
    }
}
