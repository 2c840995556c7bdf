using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Player.Ares;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileIOUtils;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.Profiles;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Tests.CalriNiaServices
{
    /// <summary>
    /// Two multi-user peers of one ARES app talk over loopback. CalnoDex holds one service per process, so each peer is the
    /// service as the scene installer binds it (its model, user and reference registries), resolved in a sub-container of the
    /// app's SceneContext, given a copy of the app's multi-user configuration and initialised as CalnoDex initialises it.
    /// Discovery broadcasts go to the loopback broadcast address the player's local profile names.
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
                var found = Discover(host, guest);
                Assert.Equal(host.CurrentSessionInfo.UniqueId, found.UniqueId);
                Assert.Equal("Host", found.DisplayName);
                Assert.Equal("127.0.0.1", found.FirstAddress.IP);
                Assert.Equal(host.LocalServerPort, found.FirstAddress.Port);
                Assert.Equal(ConnectionState.LocalSearchingRooms, guest.ConnectionState);
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void AHostWhosePortAnotherProgramHoldsForUdpReportsThatNoSessionWasCreatedAndHostsNone()
        {
            var host = Peer("Host");
            // Another program on the machine holds the host's port for UDP and does not share it.
            using var other = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Any, host.LocalServerPort));
            try
            {
                bool failed = false, created = false;
                host.CreateSessionFailed += () => failed = true;
                host.SessionCreated += _ => created = true;
                host.ChangeMode(MultiUserMode.Local);
                Assert.True(Pump(() => host.ConnectionState == ConnectionState.LocalSearchingRooms));
                host.CreateSession();

                // The failure restarts the local mode, which searches for sessions again.
                Assert.True(Pump(() => failed && host.ConnectionState == ConnectionState.LocalSearchingRooms && !host.IsReInitializing));
                Assert.False(created);
                Assert.False(host.IsInSession);
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void TheHostAcceptsTheGuestsJoinRequestOverTcpAndCallsAMethodOnTheGuestByName()
        {
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                // An earlier client connects and drops before it sends its join request: the host lets it go and stays open.
                bool lost = false;
                host.LostConnectionOnPendingJoinRequest += () => lost = true;
                host.ReceivedJoinSessionRequest += request => request.Accept().Forget();
                var found = Discover(host, guest);
                using (var dropped = new System.Net.Sockets.TcpClient())
                    dropped.Connect(System.Net.IPAddress.Loopback, host.LocalServerPort);
                Assert.True(Pump(() => lost));
                guest.UpdateConnectionPort(FreePort());
                guest.RequestJoinSession(found);
                Assert.True(Pump(() => guest.ConnectionState == ConnectionState.ConnectedAsClient && host.GetAllOtherUserIds().Length == 1));
                Assert.Equal(ConnectionState.ConnectedAsHost, host.ConnectionState);

                // One object under one network id on each side; the host calls a method of its script by name.
                var onHost = Networked(host, "Part on host", 4242);
                var onGuest = Networked(guest, "Part on guest", 4242);
                var script = onHost.gameObject.AddComponent<RemotelyMoved>();
                onGuest.gameObject.AddComponent<RemotelyMoved>();
                host.RemoteMethod(script, "RPC_MoveBy", new Vector3(1, 2, 3));
                Assert.True(Pump(() => onGuest.position == new Vector3(1, 2, 3)));
                Assert.Equal(Vector3.zero, onHost.position);
            }
            finally { Shutdown(); }
        }

        /// <summary>A script of the app's kind whose method the peers call by name, as the app's mediators call theirs.</summary>
        public class RemotelyMoved : MonoBehaviour
        {
            private void RPC_MoveBy(Vector3 offset) => transform.position += offset;
        }

        [Fact]
        public void EachPeerListsTheOtherUserWithAnAvatarAndFollowsANameChange()
        {
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                Join(host, guest);
                string Names(MultiUserService peer) => string.Join(", ", peer.UserRegistry.Users.Select(u => u.DisplayName).OrderBy(n => n));
                Assert.True(Pump(() => Names(host) == "Guest, Host" && Names(guest) == "Guest, Host"));
                Assert.Equal("Guest", Assert.Single(host.UserRegistry.OtherUsers).DisplayName);
                Assert.Contains(host.AppWorld.GetComponentsInChildren<CalriNiaMultiUserAvatar>(true), avatar => avatar.name == "User Avatar: \"Guest\"");

                guest.ChangeDisplayName("Guest (tablet)");
                Assert.True(Pump(() => Names(host) == "Guest (tablet), Host"));
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void ATreesPropertyChangesReachTheGuestAndTheGuestsStateRequestReachesTheHost()
        {
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                Join(host, guest);
                // As 035's HierarchySynchronizationMediator does: the changed values of one property type, per element of a tree.
                (uint Tree, int Type, Dictionary<uint, byte[]> Values)? changes = null;
                guest.ReceivedHierarchyPropertyChanges += (tree, type, values) => changes = (tree, type, values);
                host.HierarchySync.SendHierarchyElementPropertyChanges(77, 2, new Dictionary<uint, byte[]> { [11] = new byte[] { 1 }, [12] = new byte[] { 0, 9 } });
                Assert.True(Pump(() => changes != null));
                Assert.Equal(77u, changes.Value.Tree);
                Assert.Equal(2, changes.Value.Type);
                Assert.Equal(new byte[] { 1 }, changes.Value.Values[11]);
                Assert.Equal(new byte[] { 0, 9 }, changes.Value.Values[12]);

                // A client asks the host (whoever owns the tree) for the tree's full state.
                (uint Tree, int Sender)? request = null;
                host.HierarchyPropertyStatesRequested += (tree, sender) => request = (tree, sender);
                guest.HierarchySync.RequestHierarchyPropertyStates(77, treeOwner: 5);
                Assert.True(Pump(() => request != null));
                Assert.Equal((77u, guest.LocalConnectionId), request.Value);
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void AHardTransformSyncFromTheGuestMovesTheHostsObjectInItsAppWorld()
        {
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                Join(host, guest);
                var onHost = Networked(host, "Model on host", 4343);
                var onGuest = Networked(guest, "Model on guest", 4343);
                onGuest.localPosition = new Vector3(0.5f, 0, -2);
                onGuest.localRotation = Quaternion.Euler(0, 90, 0);

                guest.SyncTransformHard(onGuest);
                Assert.True(Pump(() => onHost.localPosition == new Vector3(0.5f, 0, -2)));
                Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), onHost.localRotation) < 0.01f);
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void TheGuestReceivesAModelFileTheHostSharesOverTcp()
        {
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                Join(host, guest);
                var bytes = new byte[300_000];
                new System.Random(5).NextBytes(bytes);
                var documents = new CalriNiaDirectory(CalriNiaFileIOUtilities.GetDefaultPath(DefaultPath.Documents));
                System.IO.Directory.CreateDirectory(documents.FullSystemPath);
                System.IO.File.WriteAllBytes(documents.FullSystemPath + "pump.glb", bytes);
                var file = new CalriNiaFile(@"root\knownfolders\documents\pump.glb");
                RemoteModelData[] offered = null;
                byte[] received = null;
                guest.SharedContentUpdated += content => offered = content;
                guest.ReceivedSharedContentData += (model, data) => received = data;

                // As the import's sharing step does once a model is imported: the host offers the file under the model's network ids.
                var import = new FileImportEventArgs(7, "General Import", file, null);
                host.FileSharing.AddContentToShare(new SceneFileInfo(new SceneFileContainer(import)), new uint[] { 5000 }, file);
                Assert.True(Pump(() => offered != null && offered.Length == 1));
                Assert.False(offered[0].IsSelfOwner);

                guest.FileSharing.RequestRemoteContent(offered[0]);
                Assert.True(Pump(() => received != null));
                Assert.Equal(bytes, received);
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void ASmoothMoveOfTheHostReachesTheGuestOverUdp()
        {
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                Join(host, guest);
                var onHost = Networked(host, "Grabbed on host", 4444);
                var onGuest = Networked(guest, "Grabbed on guest", 4444);

                // As a manipulation does: smooth updates go out unreliably at the profile's send rate while the object moves.
                host.StartMovingSmooth(onHost);
                onHost.localPosition = new Vector3(0, 1.5f, 0.25f);
                Assert.True(Pump(() => Vector3.Distance(onGuest.localPosition, new Vector3(0, 1.5f, 0.25f)) < 0.001f));
                host.EndMovingSmooth(onHost);
            }
            finally { Shutdown(); }
        }

        [Fact]
        public void TheGuestsHandPoseReachesTheControllerTheHostShowsOnTheGuestsAvatar()
        {
            // The scene's controller sharing mediator handed the app's service its device configuration; the peers get the same.
            var mediator = Object.FindObjectOfType<CalriNia.ARES.Systems.MultiUser.ControllerSharingMediator>();
            var devices = (ControllerSharingDeviceConfiguration)typeof(CalriNia.ARES.Systems.MultiUser.ControllerSharingMediator)
                .GetField("_deviceConfiguration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mediator);
            var appSharing = ((MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>()).ControllerSharing;
            var configured = typeof(ControllerSharingSubService).GetField("_deviceConfigurations", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            Assert.True(_app.Session.TickUntil(() => configured.GetValue(appSharing) == devices, 10));
            var host = Peer("Host");
            var guest = Peer("Guest");
            try
            {
                foreach (var peer in _peers) peer.ControllerSharing.Initialize(new ControllerSharingArgs(DeviceModel.HoloLens_2, devices, 0.05f));
                Join(host, guest);
                CalriNia.ARES.Systems.MultiUser.DefaultControllerSync Rig(MultiUserService peer, string user) =>
                    peer.AppWorld.GetComponentsInChildren<CalriNiaMultiUserAvatar>(true).FirstOrDefault(a => a.name == $"User Avatar: \"{user}\"")
                        ?.GetComponentInChildren<CalriNia.ARES.Systems.MultiUser.DefaultControllerSync>(true);
                Assert.True(Pump(() => Rig(guest, "Guest") != null && Rig(host, "Host") != null));
                var local = Rig(guest, "Guest");

                // The guest's right hand is tracked (MRTK raises the source and its pose to the registered rig).
                var source = new Microsoft.MixedReality.Toolkit.Input.BaseGenericInputSource("Right hand", sourceType: Microsoft.MixedReality.Toolkit.Input.InputSourceType.Hand);
                var detected = new Microsoft.MixedReality.Toolkit.Input.SourceStateEventData(UnityEngine.EventSystems.EventSystem.current);
                detected.Initialize(source, new Microsoft.MixedReality.Toolkit.XRSDK.Input.GenericXRSDKController(
                    Microsoft.MixedReality.Toolkit.Input.TrackingState.Tracked, Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right, source));
                local.OnSourceDetected(detected);
                var pose = new Microsoft.MixedReality.Toolkit.Input.InputEventData<Microsoft.MixedReality.Toolkit.Utilities.MixedRealityPose>(UnityEngine.EventSystems.EventSystem.current);
                pose.Initialize(source, Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right, Microsoft.MixedReality.Toolkit.Input.MixedRealityInputAction.None,
                    new Microsoft.MixedReality.Toolkit.Utilities.MixedRealityPose(new Vector3(0.2f, -0.3f, 0.4f), Quaternion.Euler(0, 30, 0)));
                local.OnInputChanged(pose);

                // The host makes the guest's rig under the guest's avatar and moves its right controller there.
                Transform Right(CalriNia.ARES.Systems.MultiUser.DefaultControllerSync rig) => rig?.transform.Find("RightController");
                Assert.True(Pump(() => Right(Rig(host, "Guest")) is Transform right
                    && Vector3.Distance(right.localPosition, Right(local).localPosition) < 0.001f));
                var remote = Rig(host, "Guest");
                Assert.True(remote.transform.Find("RightController/RightControllerVisualizer").gameObject.activeSelf);
                Assert.False(remote.transform.Find("LeftController/LeftControllerVisualizer").gameObject.activeSelf);
                Assert.False(local.transform.Find("RightController/RightControllerVisualizer").gameObject.activeSelf);
            }
            finally { Shutdown(); }
        }

        /// <summary>The host opens a session; the guest, searching, receives its broadcast.</summary>
        private SessionInfo Discover(MultiUserService host, MultiUserService guest)
        {
            // Other runs on the machine may broadcast sessions too: the guest takes the host's.
            SessionInfo found = null;
            guest.SessionAdded += session => { if (session.UniqueId == host.CurrentSessionInfo?.UniqueId) found = session; };
            host.ChangeMode(MultiUserMode.Local);
            Assert.True(Pump(() => host.ConnectionState == ConnectionState.LocalSearchingRooms));
            host.CreateSession();
            Assert.True(Pump(() => host.ConnectionState == ConnectionState.ConnectedAsHost));
            guest.ChangeMode(MultiUserMode.Local);
            Assert.True(Pump(() => found != null));
            return found;
        }

        /// <summary>The guest asks to join the session it found; the host (its user, in the app's join dialog) accepts.</summary>
        private void Join(MultiUserService host, MultiUserService guest)
        {
            host.ReceivedJoinSessionRequest += request => request.Accept().Forget();
            var found = Discover(host, guest);
            // Two instances on one machine: the guest's own connection port is not the host's.
            guest.UpdateConnectionPort(FreePort());
            guest.RequestJoinSession(found);
            Assert.True(Pump(() => guest.ConnectionState == ConnectionState.ConnectedAsClient && host.GetAllOtherUserIds().Length == 1));
        }

        /// <summary>An object in the peer's app world under a network id the peers share.</summary>
        private static Transform Networked(MultiUserService peer, string name, uint networkId)
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(peer.AppWorld, false);
            peer.RegisterNewNetworkIds(new[] { gameObject }, new[] { networkId });
            return gameObject.transform;
        }

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private MultiUserService Peer(string name)
        {
            var container = _app.Session.Container.CreateSubContainer();
            // A second MultiUserService with its own models, bound as SceneMonoInstaller binds them.
            container.Bind<MultiUserService>().FromNew().AsSingle();
            container.Bind<NetworkReferenceRegistry>().FromNew().AsSingle();
            container.Bind<UserRegistry>().FromNew().AsSingle();
            container.Bind<MultiUserModel>().FromNew().AsSingle();
            var peer = container.Resolve<MultiUserService>();

            var configuration = Object.Instantiate((CalriNiaMultiUserServiceConfiguration)_app.Session.Configuration.MultiUserServiceConfiguration);
            var local = Object.Instantiate(configuration.MultiUserLocalConfig);
            SerializedData.Set(configuration, "multiUserLocalConfig", local);

            peer.Initialize(configuration, typeof(ICalriNiaMultiUserService));
            peer.InitializeSelf();
            // As the scene's MultiUserInitializationMediator does once the platform, the user and the app world are known.
            peer.SetDeviceModel(DeviceModel.HoloLens_2);
            peer.ChangeDisplayName(name);
            peer.SetAppWorldReference(new GameObject(name + " AppWorld").transform);
            Assert.True(Pump(() => peer.IsInitialized));
            // The service reads the multi-user settings in CalnoDex's all-services-initialised callbacks, which run one a frame
            // while that queue is still being worked off: a probe queued after the peer's own tells that it has run (if it runs).
            bool probed = false;
            CalnoDex.RegisterToAllServicesInitializedEvent(_ => probed = true);
            _app.Session.TickUntil(() => probed, 0.5);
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
            // The host's server and the guest's channels close at once; the services' own stop runs on in the frames that follow.
            foreach (var peer in _peers) peer.Destroy();
            _app.Session.Tick(5);
        }
    }
}
