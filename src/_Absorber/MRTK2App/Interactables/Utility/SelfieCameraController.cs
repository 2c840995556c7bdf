/*
 * Chooses one client whose camera renders into the spout texture, while every other peer renders
 * into a personal texture. The server-written ownerId holds that client id. Every peer waits for
 * the scene to load and then routes targetCam, spoutObject and previewMat to the matching texture.
 * A host claims rendering for itself at spawn. A dedicated server hands it to the first client
 * that connects while ownerId is zero and reassigns it when the owner disconnects.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Utility;
using _Absorber.MRTK2App.Interactables.Impl;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    [AbsLog()]
    public class SelfieCameraController : AbsorberNetworkedInteractable
    {
        [SerializeField] private RenderTexture personalTex;
        [SerializeField] private RenderTexture spoutTex;
        [SerializeField] private Camera targetCam;
        [SerializeField] private GameObject spoutObject;

        [SerializeField] private Material previewMat;
        /// <summary>
        /// Zero is both the default and NetworkManager.ServerClientId. It means the host renders,
        /// or on a dedicated server that no client renders.
        /// </summary>
        private NetworkVariable<ulong> ownerId = new(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        private bool _isRenderOwner;

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SelfieCameraController>());

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SelfieCameraController>());
            }
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();

            ownerId.OnValueChanged += OnOwnerChanged;
            // OnValueChanged fires only on later changes, so the current value is applied once
            // here by hand.
            OnOwnerChanged(ownerId.Value, ownerId.Value);


            // Pure clients stop here; only the server side writes ownerId.
            if (!IsServer && !IsHost)
            {
                return;
            }

            if (IsHost)
            {
                // A host keeps ownership for its whole session and never subscribes to connect or
                // disconnect events.
                ownerId.Value = NetworkManager.ServerClientId;
                return;
            }

            if (IsServer)
            {
                NetworkManager.Singleton.OnClientConnectedCallback += Singleton_OnClientConnectedCallback;
                AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.onClientDisconnectCallback.AddListener(Singleton_OnClientDisconnectCallback);
            }
        }

        private void OnOwnerChanged(ulong previousValue, ulong newValue)
        {
            OnOwnerChangedAsync(newValue).Forget();
        }

        private async UniTaskVoid OnOwnerChangedAsync(ulong id)
        {
            // The render setup waits until the scene is loaded, so changes that arrive early still
            // run once the scene is ready.
            await UniTask.WaitUntil(() => SceneState.IsSceneLoaded);

            _isRenderOwner = NetworkManager.Singleton.LocalClientId == id;

            Logger.Debug(this, $"Render owner is {id}");
            
            
            // A dedicated server never renders, even though its own id 0 matches the unowned
            // value.
            if (_isRenderOwner && (!IsServer || IsHost))
            {
                Logger.Debug(this, $"Player {id} will start rendering");
                targetCam.targetTexture = spoutTex;
                spoutObject.SetActive(true);
                previewMat.mainTexture = spoutTex;
            }
            else
            {
                targetCam.targetTexture = personalTex;
                spoutObject.SetActive(false);
                previewMat.mainTexture = personalTex;
            }
        }
        
        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            ownerId.OnValueChanged -= OnOwnerChanged;

            //clients don't care about this state
            if (!IsHost && IsServer)
            {
                NetworkManager.Singleton.OnClientConnectedCallback -= Singleton_OnClientConnectedCallback;
                AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.onClientDisconnectCallback.RemoveListener(Singleton_OnClientDisconnectCallback);
            }
        }

        /// <summary>
        /// The disconnecting id is skipped explicitly, so the result is the same whether or not the
        /// list still contains it.
        /// </summary>
        private void Singleton_OnClientDisconnectCallback(ulong id)
        {
            var list = NetworkManager.Singleton.ConnectedClientsIds;

            //host should always be left
            if (list.Count <= 1)
            {
                Logger.Debug(this, "No valid target for ownership. Resetting render owner");
                ownerId.Value = 0;
                return;
            }


            // Ownership moves only when the leaving client held it or when nobody held it.
            if (ownerId.Value == id || ownerId.Value == 0)
            {
                ulong target = 0;
                // The first non-leaving, non-zero id wins. For example, with clients [0, 3, 5] and
                // owner 3 leaving, 0 is kept but not taken, 3 is skipped and 5 is chosen. With [0,
                // 3] and 3 leaving, target stays 0 and nobody renders.
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i] != id)
                    {
                        target = list[i];
                        if (target != 0)
                        {
                            break;
                        }
                    }
                }

                ownerId.Value = target;
                Logger.Debug(this, $"Setting render owner to {ownerId.Value}");
            }
        }

        private void Singleton_OnClientConnectedCallback(ulong id)
        {
            // Only the first client to connect while ownerId is unowned takes it; later clients
            // leave it unchanged.
            if (ownerId.Value == 0)
            {
                Logger.Debug(this, $"Render owned by {id}");
                ownerId.Value = id;
            }
        }
    }
}
