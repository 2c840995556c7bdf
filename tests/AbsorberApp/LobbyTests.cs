using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.App.Network.Components;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Scenes;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // The lobby: "Host" starts Netcode as host on the address typed into the lobby's field (port
    // 7777, listening on the same address) and hands over to the scene transition; once the
    // connection timeout has passed a host keeps running.
    [Collection(EngineCollection.Name)]
    public class LobbyTests
    {
        [Fact]
        public void HostStartsOnTheTypedAddressAndStaysUpAfterTheTimeout()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var events = new GameObject("AbsorberUIEventHandler").AddComponent<AbsorberUIEventHandler>();
                var managers = TestScene.Inactive("Managers");
                managers.AddComponent<ApplicationSettingsManager>();
                managers.AddComponent<SceneTransitionManager>();
                managers.SetActive(true);

                var networkObject = TestScene.Inactive("NetworkManager");
                var network = networkObject.AddComponent<NetworkManager>();
                var transport = networkObject.AddComponent<UnityTransport>();
                network.NetworkConfig.NetworkTransport = transport;
                networkObject.SetActive(true);
                var absorberNetwork = TestScene.Inactive("AbsorberNetwork");
                absorberNetwork.AddComponent<NetworkObject>();
                absorberNetwork.AddComponent<AbsorberNetworkManager>();
                absorberNetwork.SetActive(true);

                var lobbyObject = TestScene.Inactive("Lobby");
                var lobby = lobbyObject.AddComponent<Lobby>();
                TestScene.Field(lobby, "clientConnectionTimeout", 0.5f);
                var address = TestScene.Inactive("Address");
                address.transform.SetParent(lobbyObject.transform, false);
                var field = address.AddComponent<VirtualInputField>();
                address.SetActive(true);
                lobbyObject.SetActive(true);
                scene.Frames(1);

                field.text = "127.0.0.2";
                events.InvokeEvent(EventUIType.HostCall);
                scene.Frames(2);

                Assert.True(network.IsHost);
                Assert.Equal("127.0.0.2", transport.ConnectionData.Address);
                Assert.Equal("127.0.0.2", transport.ConnectionData.ServerListenAddress);
                Assert.Equal((ushort)7777, transport.ConnectionData.Port);

                scene.Frames(45);
                Assert.True(network.IsListening);
            });
        }
    }
}
