/*
 * Lobby UI that starts Unity Netcode as a client or a host when the matching UI events fire. Both
 * paths configure the scene's UnityTransport with the address typed into a child virtual input
 * field. They then start the NetworkManager, trigger the scene transition and arm a timeout. If
 * the timeout passes without a connection, networking is stopped. The lobby object hides itself
 * while the scene state flag is true.
 */
using System;
using System.Threading;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.Core.Config;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Scenes;
using Cysharp.Threading.Tasks;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;

namespace _Absorber.App.Network.Components
{
    public class Lobby : MonoBehaviour
    {
        [SerializeField] private float clientConnectionTimeout = 5f;
        private UnityTransport _transportLayer;

        /// <summary>
        /// Subscriptions are made in Awake and removed in OnDestroy, so the handlers live exactly
        /// as long as this object.
        /// </summary>
        private void Awake()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.ConnectCall, Connect);
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.HostCall, Host);
            SceneState.SceneStateChanged += OnSceneChanged;
        }

        private void OnDestroy()
        {
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.ConnectCall, Connect);
            MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.HostCall, Host);
            SceneState.SceneStateChanged -= OnSceneChanged;
        }

        private void OnSceneChanged(bool state)
        {
            // The lobby is shown only while the scene state is false.
            gameObject.SetActive(!state);
        }
        
        public void Connect(AbsorberUIEventData data)
        {
            // The transport must be configured before StartClient or StartHost reads its
            // connection data.
            InitNetManager();
            NetworkManager.Singleton.StartClient();
            StartNetworking();
        }

        public void Host(AbsorberUIEventData data)
        {
            InitNetManager();
            NetworkManager.Singleton.StartHost();
            StartNetworking();
        }

        private void InitNetManager()
        {
            var input = GetComponentInChildren<VirtualInputField>();
            // An empty field falls back to the loopback address. The same address is used both to
            // connect and as the server's listen address, on the fixed NetCode port.
            var desiredIp = input.text == "" ? "127.0.0.1" : input.text;
            // Uses the first UnityTransport found in the scene. The call fails if none exists.
            _transportLayer = FindObjectOfType<UnityTransport>();
            _transportLayer.ConnectionData = new UnityTransport.ConnectionAddressData
            {
                Address = desiredIp,
                Port = PortsConventions.NetCode,
                ServerListenAddress = desiredIp
            };
        }

        private void StartNetworking()
        {
            // The scene transition begins at once, without waiting for the connection result.
            MonoBehaviourSingleton<SceneTransitionManager>.Instance.StartAbsorber();
            AwaitConnection(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private async UniTaskVoid AwaitConnection(CancellationToken cancelToken)
        {
            // After clientConnectionTimeout seconds (5 by default), a host already counts as
            // server, so only a client that failed to connect reaches the StopNetworking call.
            await UniTask.Delay(TimeSpan.FromSeconds(clientConnectionTimeout), false, PlayerLoopTiming.Update);
            if (NetworkManager.Singleton.IsConnectedClient || NetworkManager.Singleton.IsServer) return;
            AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.StopNetworking();
        }
    }
}
