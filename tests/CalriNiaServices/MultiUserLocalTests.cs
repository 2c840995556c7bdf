using System;
using System.Collections.Generic;
using CalriNia.Player.Ares;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.Profiles;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.CalriNiaServices
{
    /// <summary>
    /// Two multi-user peers of one ARES app talk over loopback. CalnoDex holds one service per process, so each peer is the
    /// service as the scene installer binds it (its model, user and reference registries), resolved in a sub-container of the
    /// app's SceneContext, given a copy of the app's multi-user configuration and initialised as CalnoDex initialises it.
    /// Discovery broadcasts go to the loopback broadcast address the local profile names.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MultiUserLocalTests
    {
        private readonly AresAppFixture _app;
        private readonly List<MultiUserService> _peers = new List<MultiUserService>();

        public MultiUserLocalTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AGuestFindsTheHostsSessionByLoopbackBroadcast()
        {
            Assert.True(_app.AllServicesInitialized);
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                SessionInfo found = null;
                guest.SessionAdded += session => found = session;

                OpenSessionAndSearch(host, guest);
                Assert.True(Pump(() => found != null));
                Assert.Equal(host.CurrentSessionInfo.UniqueId, found.UniqueId);
                Assert.Equal("Host", found.DisplayName);
                Assert.Equal("127.0.0.1", found.FirstAddress.IP);
                Assert.Equal(host.LocalServerPort, found.FirstAddress.Port);
                Assert.Equal(ConnectionState.LocalSearchingRooms, guest.ConnectionState);
            }
            finally { Shutdown(); }
        }

        /// <summary>The host switches to local mode and opens a session; then the guest switches to local mode and searches.</summary>
        private void OpenSessionAndSearch(MultiUserService host, MultiUserService guest)
        {
            host.ChangeMode(MultiUserMode.Local);
            Assert.True(Pump(() => host.ConnectionState == ConnectionState.LocalSearchingRooms));
            host.CreateSession();
            Assert.True(Pump(() => host.ConnectionState == ConnectionState.ConnectedAsHost));
            guest.ChangeMode(MultiUserMode.Local);
        }

        private MultiUserService Peer(string name)
        {
            // CalnoDex runs its all-services-initialised callbacks one a frame and ends a frame after the start's own: a peer
            // made later gets no settings callback (which would set the app's ports), as a service created after start-up.
            _app.Session.Tick(2);
            var container = _app.Session.Container.CreateSubContainer();
            AppServicesInstaller.Install(container);
            var peer = container.Resolve<MultiUserService>();

            var configuration = Object.Instantiate((CalriNiaMultiUserServiceConfiguration)_app.Session.Configuration.MultiUserServiceConfiguration);
            var local = Object.Instantiate(configuration.MultiUserLocalConfig);
            SerializedData.Set(configuration, "multiUserLocalConfig", local);
            local.BroadCastAddress = "127.255.255.255";

            peer.Initialize(configuration, typeof(ICalriNiaMultiUserService));
            peer.InitializeSelf();
            // As the scene's MultiUserInitializationMediator does once the platform, the user and the app world are known.
            peer.SetDeviceModel(DeviceModel.HoloLens_2);
            peer.ChangeDisplayName(name);
            peer.SetAppWorldReference(new GameObject(name + " AppWorld").transform);
            Assert.True(Pump(() => peer.IsInitialized));
            _peers.Add(peer);
            return peer;
        }

        /// <summary>Runs the app's frames, forwarding Update/LateUpdate to the peers as CalnoDex forwards them to its services.</summary>
        private bool Pump(Func<bool> condition) => _app.Session.TickUntil(() =>
        {
            foreach (var peer in _peers)
            {
                peer.Update();
                peer.LateUpdate();
            }
            return condition();
        }, 15);

        /// <summary>The guest leaves and the host closes before both shut down, so no connection drops while the services stop.</summary>
        private void Shutdown()
        {
            if (_peers.Count == 2 && _peers[1].IsInSession)
            {
                _peers[1].LeaveSession();
                Pump(() => _peers[0].GetAllOtherUserIds().Length == 0);
            }
            if (_peers.Count > 0 && _peers[0].IsInSession) _peers[0].CloseSession();
            foreach (var peer in _peers) peer.Destroy();
            Pump(() => _peers.TrueForAll(p => p.HasStoppedForShutdown));
        }
    }
}
