using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.Geojson;
using _Absorber.AppUI.Components.Field.CompositeFields.AdjustmentScroller;
using _Absorber.Core.Config;
using _Absorber.Core.Managers.Privileges;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using _Absorber.Core.Services.Camera;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Infrastructure.InputManager;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.Addressable;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.App.Interactable.Network;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using _Absorber.App.Components.UI.Menu.Toolbox;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.OsProto;
using _Absorber.Settings.Templates;
using Absorber.Player;
using Absorber.Protocol;
using Google.Protobuf;
using Grpc.Core;
using Launcher.Protocol;
using Newtonsoft.Json.Linq;
using Tests.Absorber;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.LowLevel;
using UnityEngine.UIElements;
using Xunit;
using Position = Absorber.Protocol.Position;

namespace Tests.AbsorberStart
{
    /// <summary>Sessions of two `player absorber` processes on loopback: one started here through the player's start, the
    /// other as a process of its own, each in its own folder, on a free port given to both as the app's server port.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>A host of its own process on a free port (with the app's arguments given); its output says when its session is
        /// up (it has joined its alignment space, after AbsorberMain has loaded), so a client that joins finds it ready.</summary>
        PlayerProcess StartHostProcess(out int port, params string[] args)
        {
            port = PlayerProcess.FreePort();
            return HostReady(new PlayerProcess(_root + "-host", new[] { "-AppMode", "DeveloperMode", "-ServerPort", port.ToString() }.Concat(args).ToArray()));
        }

        static PlayerProcess HostReady(PlayerProcess host)
        {
            Assert.True(host.WaitFor("User joined AlignmentSpace"), "the host did not start:\n" + host.Output);
            return host;
        }

        [Fact]
        public void AClientJoinsTheHostOfAnotherProcessWithThePasswordAndAWrongOneIsRefusedWithTheReason()
        {
            using var host = StartHostProcess(out var port, "--password", "letmein");

            // A client with another password is turned away with the approval's reason and quits as the app says.
            using (var wrong = new PlayerProcess(_root + "-wrong", "-ServerPort", port.ToString(), "--password", "letmeout"))
            {
                Assert.Equal((int)ExitCodes.CLIENT_STOPPED, wrong.ExitCode());
                Assert.Contains("Client disconnected from server: Invalid Password!", wrong.Output);
            }

            // With the host's password it joins: its own client id, its player object, and the host's spawned objects.
            WriteSettings(isHost: false, serverPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root, Password = "letmein" });
            Assert.True(session.RunUntil(() => session.NetworkManager.IsConnectedClient), "the client did not join");
            Assert.False(session.NetworkManager.IsServer);
            Assert.Equal(2UL, session.NetworkManager.LocalClientId);
            Assert.True(session.RunUntil(() => session.NetworkManager.LocalClient?.PlayerObject != null), "no player object");
            Assert.Equal(AbsorberNetworkManager.ConnectionType.Client, AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.ConnectionStatus);
            Assert.True(host.WaitFor("Client 2 connected"), host.Output);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheHostSeesAClientLeaveAndAHostThatQuitsStopsItsClientWithTheClientStoppedCode()
        {
            // The host's settings log at debug level, where its connection watcher reports clients.
            var port = PlayerProcess.FreePort();
            WriteSettings(isHost: true, serverPort: port, root: _root + "-host", minLogLevel: "Debug");
            using var host = HostReady(new PlayerProcess(_root + "-host"));

            // A client of its own process joins and leaves (Ctrl+C): the host's connection watcher sees it go.
            WriteSettings(isHost: false, serverPort: port, root: _root + "-client");
            using (var client = new PlayerProcess(_root + "-client"))
            {
                Assert.True(host.WaitFor("[ConnectionWatcher] Connected to server with id 1"), host.Output);
                client.Interrupt();
                Assert.Equal(0, client.ExitCode());
            }
            Assert.True(host.WaitFor("[ConnectionWatcher] Local Client disconnected from server"), host.Output);
            Assert.Contains("Client 1 disconnected!", host.Output);

            // This process's client joins; the host quits (Ctrl+C), and the client quits with the code the app names.
            WriteSettings(isHost: false, serverPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => session.NetworkManager.IsConnectedClient), "the client did not join");
            host.Interrupt();
            Assert.True(session.RunUntil(() => Engine.QuitRequested), "the client did not stop");
            Assert.Equal((int)ExitCodes.CLIENT_STOPPED, Engine.ExitCode);
            Assert.Equal(0, host.ExitCode());
        }

        [Fact]
        public void AClientThatLeavesTheHostIsNoLongerInItsAlignmentSpace()
        {
            var port = PlayerProcess.FreePort();
            WriteSettings(isHost: true, serverPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => AlignmentSpaceMembershipManager.Instance?.GetClientAlignmentSpace() > 0), "the host joined no room");
            var membership = AlignmentSpaceMembershipManager.Instance;
            var room = membership.GetClientAlignmentSpace();

            // A client of its own process on this machine joins the host's room, then leaves (Ctrl+C).
            WriteSettings(isHost: false, serverPort: port, root: _root + "-client");
            using (var client = new PlayerProcess(_root + "-client"))
            {
                Assert.True(session.RunUntil(() => membership.GetClientsInAlignmentSpace(room).Count() == 2), "the client did not join the room");
                client.Interrupt();
                Assert.Equal(0, client.ExitCode());
            }
            Assert.True(session.RunUntil(() => membership.GetClientsInAlignmentSpace(room).Count() == 1, 10), "the client that left is still in the room");
            Assert.Equal(0, session.Quit());
        }

        /// <summary>`-AppMode UIClient` joining the host on the port, with the content files' services and catalog; once it has the
        /// map, the default layer, and its role from the host.</summary>
        AbsorberSession StartUiClient(LoopbackFileServer files, int port)
        {
            WriteSettings(false, files.BaseUrl + "/Services.json", catalogUrl: files.BaseUrl + "/Catalog", serverPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            ContentManager.LoadContentUri();
            session.SettingsManager.ApplicationMode = ApplicationMode.UIClient;
            Assert.True(session.RunUntil(UiSceneLoaded), "the UI client scene did not load");
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded && CamHeightData.Instance.IsSetup
                && NetworkFeatureCollectionManager.Instance?.GetDefaultCollection() != null), "the map or the default layer did not come up");
            Assert.True(session.RunUntil(() => AbsorberNetworkManager.Instance.Privileges.TryGetPrivileges(session.NetworkManager.LocalClientId, out _)),
                "the client got no role");
            return session;
        }

        [Fact]
        public void TheUiClientsMapMoveAndPointRunOnTheHostOfAnotherProcessAndComeBack()
        {
            using var files = ContentFiles();
            using var host = StartHostProcess(out var port, "-Services", files.BaseUrl + "/Services.json", "-CatalogUrl", files.BaseUrl + "/Catalog");
            // The launcher's channel to the host's gRPC server (the scene's port 9890).
            var launcher = new Channel("127.0.0.1", 9890, ChannelCredentials.Insecure);
            var session = StartUiClient(files, port);

            // The host's map centre, as the launcher reads it.
            var room = new UnityRoomService.UnityRoomServiceClient(launcher);
            AbsLocation HostCentre()
            {
                var call = room.GetTableStatusAsync(new GenericRequest(), new CallOptions(deadline: DateTime.UtcNow.AddSeconds(20)).WithWaitForReady());
                Assert.True(session.RunUntil(() => call.ResponseAsync.IsCompleted), "no answer from the host");
                return call.ResponseAsync.Result.Data.TableCenter;
            }
            var before = HostCentre();

            // "Up" pressed: the client asks the host for the map (a server RPC), the host hands it over (the client is its
            // owner), and the client pans it; the host's map follows.
            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic)!
                .GetValue(ActionMapContainer.Instance)).asset;
            var move = input.FindActionMap("WorldMap").FindAction("Move");
            move.Trigger(InputActionPhase.Started, Vector2.up);
            Assert.True(session.RunUntil(() => ActiveMap.NetworkOwnershipManager.OwnerClientId == session.NetworkManager.LocalClientId),
                "the host did not hand the map over");
            move.Trigger(InputActionPhase.Performed, Vector2.up);
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            Assert.True(session.RunUntil(() =>
            {
                centre = ActiveMap.Current.GetMapCenterLatLong();
                return Math.Abs(centre.Latitude - before.LatitudeInDegrees) + Math.Abs(centre.Longitude - before.LongitudeInDegrees) > 1e-3;
            }), "the map did not move");
            AbsLocation hostCentre = null;
            Assert.True(session.RunUntil(() =>
            {
                hostCentre = HostCentre();
                centre = ActiveMap.Current.GetMapCenterLatLong();
                return Math.Abs(hostCentre.LatitudeInDegrees - centre.Latitude) < 1e-6 && Math.Abs(hostCentre.LongitudeInDegrees - centre.Longitude) < 1e-6;
            }), $"the host's map did not follow: {hostCentre} {centre.Latitude} {centre.Longitude}");

            // A point placed in the UI: created on the host, it comes back in the shared layer.
            var layer = NetworkFeatureCollectionManager.Instance.GetDefaultCollection();
            var root = UnityEngine.Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement).First(r => r.Q<GeojsonCreationButtonsElement>() != null);
            var mouse = InputSystem.AddDevice<Mouse>();
            InputState.Change(mouse.position, new Vector2(Screen.width / 2f, Screen.height / 2f));
            Submit(root.Q<GeojsonCreationButtonsElement>().CreatePoint);
            Assert.True(session.RunUntil(() => root.Q<PointCreationMenuElement>() != null, 5), "the point menu did not open");
            input.FindActionMap("Locatables").FindAction("PointerClick").Trigger(InputActionPhase.Performed);
            Submit(root.Q<PointCreationMenuElement>().Footer.OkButton);
            Assert.True(session.RunUntil(() => layer.FeatureCollection.Count == 1), "the point did not come back from the host");
            Assert.Equal(DynamicFeatureGeometryType.Point, layer.FeatureCollection.Single().Geometry.GeometryType);
            InputSystem.RemoveDevice(mouse);
            launcher.ShutdownAsync().Wait();
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void AClientOfAnotherProcessGetsTheHostsMapDevicesAndFeatureCollections()
        {
            var geoJson = new JObject { ["type"] = "FeatureCollection", ["features"] = new JArray(Point("Alpha", 8.5, 47.4), Point("Bravo", 8.6, 47.5)) };
            using var files = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/points.geojson"] = Utf8(geoJson.ToString()) });
            var services = new JArray(new JObject
            {
                ["Type"] = "ExternalVectorLayer", ["ServiceName"] = "Loopback points", ["Provider"] = "Url", ["UriTemplate"] = files.BaseUrl + "/points.geojson"
            });
            using var servicesFile = new LoopbackFileServer(new Dictionary<string, byte[]> { ["/Services.json"] = Utf8(services.ToString()) });

            // The host (whose log tells when it builds a device) has a drone's device before the client joins; the drone keeps
            // reporting its position.
            var telemetry = FreeUdpPort();
            var port = PlayerProcess.FreePort();
            WriteSettings(isHost: true, servicesFile.BaseUrl + "/Services.json", telemetry, serverPort: port, root: _root + "-host", minLogLevel: "Trace");
            using var host = HostReady(new PlayerProcess(_root + "-host"));
            using var drone = new UdpClient(AddressFamily.InterNetwork);
            using var flying = new System.Threading.Timer(_ => Telemetry(drone, telemetry, 3, 12,
                new Identification { SensorType = SensorType.Quadrotor, Name = "Drone 1" }, new Position { Latitude = 32.05, Longitude = 34.85, Altitude = 120f }), null, 0, 50);
            Assert.True(host.WaitFor("for device: 3:12"), "the host built no device");
            WriteSettings(isHost: false, servicesFile.BaseUrl + "/Services.json", FreeUdpPort(), serverPort: port);
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });

            // The host's map, where the host has it (its centre as the launcher reads it from the host).
            Assert.True(session.RunUntil(() => ActiveMap.IsValidAndLoaded), "the client got no map");
            var launcher = new Channel("127.0.0.1", 9890, ChannelCredentials.Insecure);
            var call = new UnityRoomService.UnityRoomServiceClient(launcher).GetTableStatusAsync(new GenericRequest(),
                new CallOptions(deadline: DateTime.UtcNow.AddSeconds(20)).WithWaitForReady());
            Assert.True(session.RunUntil(() => call.ResponseAsync.IsCompleted), "no answer from the host");
            var centre = ActiveMap.Current.GetMapCenterLatLong();
            Assert.Equal(call.ResponseAsync.Result.Data.TableCenter.LatitudeInDegrees, centre.Latitude, 6);
            Assert.Equal(call.ResponseAsync.Result.Data.TableCenter.LongitudeInDegrees, centre.Longitude, 6);
            launcher.ShutdownAsync().Wait();

            // The host's device, built here where the host has it.
            Assert.True(session.RunUntil(() => Device("3:12") is { } device && Math.Abs(Where(device).lat - 32.05) < 1e-6), "the host's device did not come");
            Assert.Equal(34.85, Where(Device("3:12")).lon, 6);

            // The host's feature collections with their flags (the manager's shared dictionaries); pressed in this client's
            // placemarks menu, the served layer's features come from the host in chunks.
            NetworkFeatureCollection Layer() => DynamicFeatureObjectManager.Instance.AllFeatureCollections.FirstOrDefault(c => c.LayerName == "Loopback points");
            Assert.True(session.RunUntil(() => Layer() != null && NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionDynamic(Layer().LayerId)),
                "the host's layer did not come");
            Assert.True(NetworkFeatureCollectionManager.Instance.IsNetworkFeatureCollectionReadOnly(Layer().LayerId));
            Assert.NotNull(NetworkFeatureCollectionManager.Instance.GetDefaultCollection());
            var grid = OpenFromHandMenu(session, "Placemarks", "PlacemarksMenu").transform.Find("Grid");
            var entry = Layer().LayerId.ToString();
            Assert.True(session.RunUntil(() => grid.Find(entry) is { gameObject.activeSelf: true }), "the layer was not listed");
            XrHand.Press(grid.gameObject, entry);
            Assert.True(session.RunUntil(() => Layer() is { IsInitialized: true } layer && layer.FeatureCollection.Count == 2), "the layer's features did not come");
            Assert.Contains("/points.geojson", files.Requested);
            Assert.Equal(0, session.Quit());
        }

        static int FreeUdpPort()
        {
            using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            return ((IPEndPoint)probe.Client.LocalEndPoint!).Port;
        }

        /// <summary>The device of this id (collector:sensor) as this peer built it.</summary>
        static UniversalDevice Device(string id) => UnityEngine.Object.FindObjectsByType<UniversalDevice>(FindObjectsSortMode.None)
            .FirstOrDefault(d => d.DeviceData != null && d.DeviceId == id);

        static (double lat, double lon) Where(UniversalDevice device)
        {
            LocationMapService.Instance.GetMapCoords(device, out var lat, out var lon, out _, out _);
            return (lat, lon);
        }

        /// <summary>A drone (collector, sensor) sends its OsProto messages to the host's telemetry port.</summary>
        static void Telemetry(UdpClient drone, int port, byte collector, ushort sensor, params IMessage[] messages)
        {
            foreach (var message in messages)
            {
                var frame = OsprotoProtocol.Build(new OsprotoPacket(collector, sensor, 1, OsProtoMessageParser.GetMessageId(message), message.ToByteArray()));
                drone.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, port));
            }
        }

        [Fact]
        public void WhatTheHostDoesWithItsDevicesShowsOnTheClientOfAnotherProcess()
        {
            // The host's telemetry port (the settings' listen port) is a free one; the client joins it.
            var telemetry = FreeUdpPort();
            var port = PlayerProcess.FreePort();
            WriteSettings(isHost: true, serverPort: port, telemetryPort: telemetry, root: _root + "-host");
            using var host = HostReady(new PlayerProcess(_root + "-host"));
            WriteSettings(isHost: false, serverPort: port, telemetryPort: FreeUdpPort());
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => session.NetworkManager.IsConnectedClient), "the client did not join");
            using var drone = new UdpClient(AddressFamily.InterNetwork);

            // A drone reports itself: the host builds its device, and the client gets it where the host has it.
            Assert.True(session.RunUntil(() =>
            {
                Telemetry(drone, telemetry, 3, 12, new Identification { SensorType = SensorType.Quadrotor, Name = "Drone 1" },
                    new Position { Latitude = 32.05, Longitude = 34.85, Altitude = 120f });
                return Device("3:12") is { } device && Math.Abs(Where(device).lat - 32.05) < 1e-6;
            }), "the host's device did not come");
            Assert.Equal(34.85, Where(Device("3:12")).lon, 6);

            // The drone flies on: the host moves its device, and the client's follows.
            Assert.True(session.RunUntil(() =>
            {
                Telemetry(drone, telemetry, 3, 12, new Position { Latitude = 32.06, Longitude = 34.87, Altitude = 120f });
                return Math.Abs(Where(Device("3:12")).lat - 32.06) < 1e-6;
            }), "the client's device did not move");
            Assert.Equal(34.87, Where(Device("3:12")).lon, 6);

            // The client switches the asset layers off (as its layers menu does); when a new drone reports itself, the host
            // switches them back on for its device, and the client's layers follow.
            var layers = RenderLayerManager.Instance;
            layers.SetAssetsLayer(false);
            Assert.True(session.RunUntil(() => !layers.GetLayerStatus("device")), "the layers were not switched off");
            Assert.True(session.RunUntil(() =>
            {
                Telemetry(drone, telemetry, 4, 20, new Identification { SensorType = SensorType.Quadrotor, Name = "Drone 2" },
                    new Position { Latitude = 32.1, Longitude = 34.9, Altitude = 80f });
                return Device("4:20") != null && layers.GetLayerStatus("device") && layers.GetLayerStatus("maplocatable");
            }), "the host did not switch the layers on");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheUiClientHoldsTheMapForItsZoomAndGivesItBackToTheHostAfterTheTimeOut()
        {
            using var files = ContentFiles();
            using var host = StartHostProcess(out var port, "-Services", files.BaseUrl + "/Services.json", "-CatalogUrl", files.BaseUrl + "/Catalog");
            var session = StartUiClient(files, port);
            var ownership = ActiveMap.NetworkOwnershipManager;
            var zoom = UnityEngine.Object.FindObjectsOfType<UIDocument>().Select(d => d.rootVisualElement.Q<AdjustmentScroller>("MapZoom")).First(z => z != null);
            Assert.True(session.RunUntil(() => zoom.slider.enabledInHierarchy && zoom.highValue != 0), "the zoom slider was not bound");

            // The user drags the map view's zoom slider a level out: the client asks the host for the map, zooms it while it holds it, and
            // gives it back a second after the last move.
            var level = ActiveMap.Current.GetZoomLevel();
            var moved = Time.unscaledTimeAsDouble;
            zoom.slider.value -= 100;
            Assert.True(session.RunUntil(() => ownership.OwnerClientId == session.NetworkManager.LocalClientId), "the host did not hand the map over");
            Assert.Equal(level - 1, ActiveMap.Current.GetZoomLevel(), 3);
            Assert.True(session.RunUntil(() => ownership.OwnerClientId == NetworkManager.ServerClientId), "the map was not given back");
            Assert.True(Time.unscaledTimeAsDouble - moved >= 1, "the map was given back before the time-out");
            Assert.Equal(level - 1, ActiveMap.Current.GetZoomLevel(), 3);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheUiClientHoldsTheMapForAMoveKeyAndGivesItBackToTheHostAfterTheTimeOut()
        {
            using var files = ContentFiles();
            using var host = StartHostProcess(out var port, "-Services", files.BaseUrl + "/Services.json", "-CatalogUrl", files.BaseUrl + "/Catalog");
            var session = StartUiClient(files, port);
            var ownership = ActiveMap.NetworkOwnershipManager;
            var gained = false;
            ownership.OnOwnershipRPCResponse += type => gained |= type == _Absorber.Infrastructure.Managers.Network.Utility.NetworkObjectOwnershipManager.OwnershipEventType.Gained;
            var input = ((InputMapping)typeof(ActionMapContainer).GetField("_controller", BindingFlags.Instance | BindingFlags.NonPublic)!
                .GetValue(ActionMapContainer.Instance)).asset;
            var move = input.FindActionMap("WorldMap").FindAction("Move");

            // "Up" pressed: the host hands the client the map, the client pans it a step and gives it back half a second later.
            move.Trigger(InputActionPhase.Started, Vector2.up);
            Assert.True(session.RunUntil(() => gained && ownership.OwnerClientId == session.NetworkManager.LocalClientId), "the host did not hand the map over");
            move.Trigger(InputActionPhase.Performed, Vector2.up);
            var moved = Time.unscaledTimeAsDouble;
            Assert.True(session.RunUntil(() => ownership.OwnerClientId == NetworkManager.ServerClientId), "the map was not given back");
            Assert.True(Time.unscaledTimeAsDouble - moved >= 0.5, "the map was given back before the time-out");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheUnlicensedToolboxOffersNoEntryAndAUnitCarriedByHandStaysWhereItIsLetGoOnTheClientAndOnTheHostOfAnotherProcess()
        {
            using var files = ContentFiles();
            using var host = StartHostProcess(out var port, "-Services", files.BaseUrl + "/Services.json", "-CatalogUrl", files.BaseUrl + "/Catalog");
            WriteSettings(false, files.BaseUrl + "/Services.json", catalogUrl: files.BaseUrl + "/Catalog", serverPort: port);
            FreeLauncherPort();
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            ContentManager.LoadContentUri();
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady() && ActiveMap.IsValidAndLoaded && CamHeightData.Instance.IsSetup),
                "the client got no map");
            var positions = LocationMapService.Instance;
            var map = ActiveMap.Current.transform;
            Vector3 OverTheMap(float x, float z) => map.TransformPoint(new Vector3(x, 0.05f, z));
            // Where the unit is on the map, seen from above.
            bool At(UniversalMapLocatable unit, Vector3 point) => Vector3.ProjectOnPlane(positions.MapToWorldPosition(unit.MapCoords) - point, map.up).magnitude < 0.005f;

            // The toolbox opens from the hand menu, but the unlicensed app grants no module flag: the content's entry (the marker's,
            // which needs the Bronze key) is refused, and its group goes.
            var toolbox = OpenFromHandMenu(session, "Toolbox", "ToolboxMenu").GetComponent<ToolboxMenu>();
            // The user presses its down arrow as it opens: with nothing to scroll, both arrows go off.
            XrHand.Press(toolbox.gameObject, "Down");
            var loading = typeof(ToolboxMenuBase).GetField("IsLoadingBlueprints", BindingFlags.NonPublic | BindingFlags.Instance)!;
            Assert.True(session.RunUntil(() => !(bool)loading.GetValue(toolbox)!), "the toolbox did not load its entries");
            Assert.Empty(toolbox.GetComponentsInChildren<GrabAndClone>(true));
            bool Off(string arrow) => !toolbox.transform.Find(arrow).GetComponent<Interactable>().IsEnabled;
            Assert.True(session.RunUntil(() => Off("Up") && Off("Down")), "the empty toolbox kept its arrows on");
            // The infantry, built by the host as a drop from the toolbox asks it.
            var unit = PlaceUnit(session, AbsorberUnits.InfantryBlueprint, "Infantry 1");
            var hand = new GameObject("Hand").AddComponent<SpherePointer>();

            // Grabbed and carried, its map location follows the hand; let go, it stays.
            var manipulator = unit.RenderContainer.GetComponent<ObjectManipulator>();
            hand.transform.position = unit.RenderContainer.transform.position;
            manipulator.OnPointerDown(Grab(hand));
            var carried = OverTheMap(-0.4f, -0.3f);
            hand.transform.position = carried;
            manipulator.OnPointerDragged(Grab(hand));
            Assert.True(session.RunUntil(() => At(unit, carried)), "the unit did not follow the hand");
            manipulator.OnPointerUp(Grab(hand));
            session.RunUntil(() => false, 1);
            Assert.True(At(unit, carried), "the unit did not stay where it was let go");
            var (lat, lon) = (unit.MapCoords.Latitude, unit.MapCoords.Longitude);

            // The host has it there too: its autosave on quit holds the unit at that place.
            host.Interrupt();
            Assert.Equal(0, host.ExitCode());
            var saved = JObject.Parse(File.ReadAllText(Path.Combine(_root + "-host", "Persistent", "_autosave.absv")));
            var location = Assert.Single(saved["mapLocatables"]!)["locatableInfo"]!;
            Assert.Equal(lat, (double)location["Latitude"]!, 6);
            Assert.Equal(lon, (double)location["Longitude"]!, 6);
            session.Quit();
        }

        [Fact]
        public void AClientOfAnotherProcessDeletesTheHostsUnitOnlyWhileTheRoomLetsItEdit()
        {
            using var files = ContentFiles();
            // The host serves on an address of its own, so that its launcher server, not one left on 9890 by an earlier start in
            // this process, answers the launcher.
            using var host = StartHostProcess(out var port, "-ServerIp", "127.0.0.2", "-Services", files.BaseUrl + "/Services.json", "-CatalogUrl", files.BaseUrl + "/Catalog");
            WriteSettings(false, files.BaseUrl + "/Services.json", catalogUrl: files.BaseUrl + "/Catalog", serverPort: port, serverIp: "127.0.0.2");
            FreeLauncherPort();
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            ContentManager.LoadContentUri();
            Assert.True(session.RunUntil(() => SceneTransitionManager.Instance.IsSceneReady() && ActiveMap.IsValidAndLoaded && CamHeightData.Instance.IsSetup),
                "the client got no map");
            var unit = PlaceUnit(session, AbsorberUnits.InfantryBlueprint, "Infantry 1");
            bool Gone() => unit == null || !unit.GetComponent<NetworkObject>().IsSpawned;

            // The launcher sets the room's roles on the host (its gRPC server, the scene's port 9890); the client gets them.
            var launcher = new Channel("127.0.0.2", 9890, ChannelCredentials.Insecure);
            var room = new UnityRoomService.UnityRoomServiceClient(launcher);
            void SetRoom(RoleFlag flags)
            {
                var call = room.SetRoomPrivilegesAsync(new SetRoomPrivilegesRequest { Privileges = new RoomPrivilegesFlag { Flag = (int)flags } },
                    new CallOptions(deadline: DateTime.UtcNow.AddSeconds(20)).WithWaitForReady());
                Assert.True(session.RunUntil(() => call.ResponseAsync.IsCompleted), "no answer from the host");
                Assert.Equal(Launcher.Protocol.Result.Ok, call.ResponseAsync.Result.Result);
                Assert.True(session.RunUntil(() => AbsorberNetworkManager.Instance.Privileges.GetRoomFlags() == flags), "the room's roles did not come");
            }

            // In a room that lets its users see the map but not edit, the client's delete leaves the host's unit where it is.
            SetRoom(RoleFlag.Map);
            MapLocatableManager.Instance.DestroyMapLocatable(unit);
            Assert.False(session.RunUntil(Gone, 3), "the host despawned the unit for a user who may not edit");

            // With every role back, the same delete takes it away.
            SetRoom(RoleFlag.AbsorberPrivileges);
            MapLocatableManager.Instance.DestroyMapLocatable(unit);
            Assert.True(session.RunUntil(Gone), "the host kept the unit");
            launcher.ShutdownAsync().Wait();
            Assert.Equal(0, session.Quit());
        }
    }
}
