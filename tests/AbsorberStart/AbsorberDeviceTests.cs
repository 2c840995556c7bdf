/*
 * These tests start the host in this process with settings that point its telemetry at a free
 * loopback UDP port, then play a drone that sends OsProto frames to that port. They check several
 * things: the host builds a spawned device with its receivers, map position and home pin; a
 * removal before the first position keeps the device from being built; a confirmed takeoff reaches
 * a gRPC-web peer; the simulator gets heartbeats; and a client's label for the device keeps its
 * text. Each test polls with RunUntil and ends by expecting Quit to return 0.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.BatteryStatus;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.ForceIdentifier;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.HomePin;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Position;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SidcMessage;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Weapon;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.OsProto;
using Absorber.Player;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;
using Xunit;

namespace Tests.AbsorberStart
{
    /// <summary>001's device telemetry in the host as `player absorber` starts it: a device that reports itself over OsProto
    /// UDP becomes a networked device on the map with its networked state.</summary>
    public partial class AbsorberStartTests
    {
        /// <summary>A host whose telemetry port (12345 in the defaults) is a free one, and that port.</summary>
        AbsorberSession StartHostWithTelemetry(out int port)
        {
            // Binding to port 0 makes the OS pick a free loopback port; the probe is closed before
            // the host starts so the host can bind that same port.
            using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            port = ((IPEndPoint)probe.Client.LocalEndPoint!).Port;
            probe.Close();
            // The settings must be written before Start, which reads them from the shared root
            // folder.
            WriteSettings(isHost: true, telemetryPort: port);
            return global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
        }

        /// <summary>A drone (collector 3, sensor 12) sends its messages to the host's telemetry port.</summary>
        static void Send(UdpClient drone, int port, params IMessage[] messages)
        {
            foreach (var message in messages)
            {
                // Each message travels in its own frame, tagged with collector 3 and sensor 12,
                // the pair that the lookups by "3:12" find. The message id comes from the
                // message's type.
                var frame = OsprotoProtocol.Build(new OsprotoPacket(3, 12, 1, OsProtoMessageParser.GetMessageId(message), message.ToByteArray()));
                drone.Send(frame, frame.Length, new IPEndPoint(IPAddress.Loopback, port));
            }
        }

        [Fact]
        public void ADeviceReportingOverUdpAppearsOnTheMapWithItsNetworkedState()
        {
            // This is the test's own host, so the port written to its settings is the one the
            // drone sends to.
            var session = StartHostWithTelemetry(out var port);
            using var drone = new UdpClient(AddressFamily.InterNetwork);
            var position = new Position { Latitude = 32.05, Longitude = 34.85, Altitude = 120f };
            IMessage[] state =
            {
                new Rotation { Qw = 1f, Qz = 0.1f }, new BatteryStatus { RemainingPercentage = 80f, Voltage = 15.2f },
                new CameraInformation { CameraModel = "EO", HorizontalFov = 60 }, new EntityDamageState { DamageState = EntityDamageState.Types.DamagedType.SlightDamage },
                new EntityForceIdentifier { ForceIdentifier = EntityForceIdentifier.Types.ForceType.Friendly },
                new SymbolIdentificationCode { SetA = 10031000, SetB = 1101000000 }, new MotorsRpm { Channel1 = 5000f },
                new SafetyStatus { Armed = true }, new SensorState { State = State.Active, Mode = "Auto" }, new WeaponFired { RateOfFire = 3 },
                new VideoStreamInformation { StreamId = 1, Uri = "rtsp://127.0.0.1:8554/drone" }, new HomePosition { Latitude = 32.0, Longitude = 34.8 },
                new Notification { Severity = Severity.Warning, Description = "low battery" }
            };

            // The drone identifies itself and reports its position, then the rest of its state, until the host shows it all.
            UniversalDevice Device() => DeviceManager.Instance?.GetDeviceById("3:12") as UniversalDevice;
            // The `?? []` gives an empty array while the device or its container is not built yet,
            // so the count check fails instead of throwing.
            DeviceMessageReceiver[] Receivers() => Device()?.MessageHandlerContainer?.GetComponentsInChildren<DeviceMessageReceiver>() ?? [];
            // The position, force, symbol code, home and weapon shots are handled on the server only (as locatable
            // position, properties, home pin and animation); the rest is each receiver's shared value.
            static bool Shared(DeviceMessageReceiver receiver) => receiver is not (DevicePositionMessageReceiver or ForceIdentifierMessageReceiver
                or SidcMessageReceiver or WeaponFiredMessageReceiver or DeviceHomePositionMessageReceiver);
            // A receiver counts as having data once its CurrentData differs from a freshly
            // constructed value of the same type. Reflection is used because CurrentData is typed
            // per receiver.
            static bool HasData(DeviceMessageReceiver receiver)
            {
                var data = receiver.GetType().GetProperty("CurrentData")!.GetValue(receiver);
                // If CurrentData is null, `data!.GetType()` throws, so every receiver checked must
                // expose a non-null value.
                return !Equals(data, Activator.CreateInstance(data!.GetType()));
            }
            // The messages are sent again on every poll, so frames sent before the host listens,
            // or lost on the way, are made up for.
            Assert.True(session.RunUntil(() =>
            {
                Send(drone, port, new Identification { SensorType = SensorType.Quadrotor, Model = "X8", Name = "Drone 1" }, position);
                Send(drone, port, state);
                // 15 dictionary entries are the 13 state messages plus the Identification and the
                // Position. Only receivers that keep a shared value are checked for data.
                return Receivers().Length == 14 && Receivers().Where(Shared).All(HasData) && Device().DeviceData.CurrentMessageDictionary.Count == 15;
            }), "the device's state did not arrive: " + string.Join(",", Receivers().Where(r => !HasData(r)).Select(r => r.GetType().Name)));

            var device = Device();
            // The device name comes from the Identification's Name.
            Assert.Equal("Drone 1", device.DeviceName);
            Assert.True(device.GetComponent<NetworkObject>().IsSpawned);
            // The battery receiver's shared value carries the 80% that was sent.
            Assert.Equal(80f, device.MessageHandlerContainer.GetComponentInChildren<DeviceBatteryStatusMessageReceiver>().CurrentData.remainingPercentage);
            LocationMapService.Instance.GetMapCoords(device, out var lat, out var lon, out _, out _);
            // Precision 6 compares to six decimals, so a float round trip in the map coordinates
            // does not fail the check.
            Assert.Equal(position.Latitude, lat, 6);
            Assert.Equal(position.Longitude, lon, 6);
            Assert.True(device.LocatableProperties.TryGetValueOfProperty(out MapLocatableIdentificationProperty code));
            // SetA is compared as an unsigned value, 10031000u, matching the sent symbol code.
            Assert.Equal(10031000u, code.IdentificationCode!.Value.SetA);
            // The home position becomes a pin of its own that must be spawned on the network and
            // placed at the sent latitude, 32.0.
            var home = device.MessageHandlerContainer.GetComponentInChildren<DeviceHomePositionMessageReceiver>().HomePin;
            Assert.True(home.GetComponent<NetworkObject>().IsSpawned);
            LocationMapService.Instance.GetMapCoords(home.GetComponent<UniversalMapLocatable>(), out lat, out _, out _, out _);
            Assert.Equal(32.0, lat, 6);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void ADroneRemovedBeforeItsFirstPositionIsNotBuiltByThatPosition()
        {
            var session = StartHostWithTelemetry(out var port);
            using var drone = new UdpClient(AddressFamily.InterNetwork);
            // Here the test waits for readiness and sends once instead of re-sending in a loop.
            // Re-sending would identify the drone again after its removal.
            Assert.True(session.RunUntil(() => DeviceManager.Instance?.DeviceDataModel?.IsReady == true && DeviceManager.Instance.IsSceneLoaded),
                "the device manager did not get ready");

            // The drone identifies itself and is removed before it reports where it is; its late position builds nothing.
            Send(drone, port, new Identification { SensorType = SensorType.Quadrotor, Name = "Drone 1" }, new RemoveEntity());
            // A condition that is never true makes RunUntil run the session for its whole limit of
            // 1, so the identification and the removal are handled before the position is sent.
            session.RunUntil(() => false, 1);
            Send(drone, port, new Position { Latitude = 32.05, Longitude = 34.85 });
            // RunUntil returns false when the device never appears within the limit of 3, which is
            // the expected outcome.
            Assert.False(session.RunUntil(() => DeviceManager.Instance.GetDeviceById("3:12") != null, 3), "the removed drone was built");
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheDronesTakeOffButtonConfirmedInItsPopupSendsTheCommandToTheDroneOverGrpcWeb()
        {
            // The drone's command endpoint: port 81 of the address its telemetry comes from (the app's fixed drone port).
            using var commands = new GrpcWebPeer(81, new GenericResponse { Result = Result.Ack, Description = "taking off" });
            // The command peer is created before the host starts, so it is already listening when
            // the command is sent.
            var session = StartHostWithTelemetry(out var port);
            using var drone = new UdpClient(AddressFamily.InterNetwork);
            UniversalDevice Device() => DeviceManager.Instance?.GetDeviceById("3:12") as UniversalDevice;
            Assert.True(session.RunUntil(() =>
            {
                Send(drone, port, new Identification { SensorType = SensorType.Quadrotor, Name = "Drone 1" }, new Position { Latitude = 32.05, Longitude = 34.85 });
                // The pattern is false while Device() is null, so polling continues until the
                // device exists and is fully built.
                return Device() is { IsFullyBuilt: true };
            }), "the drone did not appear");

            // The user presses Takeoff on the drone's menu and Yes in the question that opens.
            Device().GetComponentsInChildren<MrtkCheckboxButtonLink>().Single(b => b.Text == "Takeoff").TriggerClick();
            // The confirmation opens on a later frame, so the test polls for the ok button.
            Assert.True(session.RunUntil(() => OkButton() != null), "no confirmation opened");
            OkButton().TriggerClick();

            // The peer records calls in a queue that fills from its own thread, so the test polls
            // until the queue is not empty.
            Assert.True(session.RunUntil(() => !commands.Calls.IsEmpty), "the drone got no command");
            // Only the first recorded call is checked.
            Assert.True(commands.Calls.TryDequeue(out var call));
            Assert.Equal("/osproto.common.DroneService/Takeoff", call.Path);
            // The takeoff request's relative altitude is compared to 10 at three decimals. The
            // value comes from the app, not from the test.
            Assert.Equal(10f, TakeoffRequest.Parser.ParseFrom(call.Request).RelativeAltitude, 3);
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheHostsSystemMessageRelaySendsTheSimulatorOfTheSettingsItsHeartbeat()
        {
            // The simulator's command endpoint: port 83 (the app's fixed simulation port) of the settings' SimulationIP.
            using var simulator = new GrpcWebPeer(83, new GenericResponse { Result = Result.Ack });
            // Heartbeats are checked on this path rather than on the telemetry path.
            var session = StartHost();

            // Once the session is up, the server asks the simulator every second whether it is alive.
            Assert.True(session.RunUntil(() => simulator.Calls.Count >= 2), "the simulator got no heartbeat");
            // Every recorded call, not only the first, must be an IsAlive call.
            Assert.All(simulator.Calls, call => Assert.Equal("/osproto.common.SimulationService/IsAlive", call.Path));
            Assert.Equal(0, session.Quit());
        }

        [Fact]
        public void TheDevicesNameLabelOnAClientOfAnotherProcessWaitsForTheIdentificationWithoutFaults()
        {
            // The host's telemetry port, which the drone sends to.
            var telemetry = FreeUdpPort();
            // Host and client share this server port, so the client joins the host.
            var port = PlayerProcess.FreePort();
            // The host gets a root folder of its own, so its settings do not clash with the
            // client's.
            WriteSettings(isHost: true, serverPort: port, telemetryPort: telemetry, root: _root + "-host");
            // The host runs as a separate process. HostReady returns once it can accept the
            // client.
            using var host = HostReady(new PlayerProcess(_root + "-host"));
            // The client listens on a different telemetry port, so the drone's frames reach only
            // the host.
            WriteSettings(isHost: false, serverPort: port, telemetryPort: FreeUdpPort());
            var session = global::Absorber.Player.AbsorberStart.Start(new AbsorberStartOptions { RootFolder = _root });
            Assert.True(session.RunUntil(() => session.NetworkManager.IsConnectedClient), "the client did not join");
            using var drone = new UdpClient(AddressFamily.InterNetwork);
            Assert.True(session.RunUntil(() =>
            {
                // The device shows up on the client only through network sync from the host.
                Send(drone, telemetry, new Identification { SensorType = SensorType.Quadrotor, Name = "Drone 1" }, new Position { Latitude = 32.05, Longitude = 34.85 });
                return Device("3:12") != null;
            }), "the host's device did not come");

            // The drone's messages reach the host only: the client's device has no identification, and its label keeps its text.
            var label = new UnityEngine.GameObject("Name");
            // While the label is inactive, Unity puts off the added components' Awake and
            // OnEnable. Activating it afterwards makes SetTextToDeviceId start with the text and
            // parent already set.
            label.SetActive(false);
            label.transform.SetParent(Device("3:12").transform, false);
            var text = label.AddComponent<TMPro.TextMeshPro>();
            text.text = "3:12";
            label.AddComponent<_Absorber.App.Components.UI.Legacy.SetTextToDeviceId>();
            label.SetActive(true);
            // Five engine ticks give the component's updates time to run.
            for (var frame = 0; frame < 5; frame++) UnityEngine.Engine.Tick();
            // The client's device never got an identification, so the label keeps the text that
            // was set.
            Assert.Equal("3:12", text.text);
            // Besides the text, the component must log no fault while it waits.
            Assert.DoesNotContain(Faults(), fault => fault.Contains("SetTextToDeviceId"));
            Assert.Equal(0, session.Quit());
        }

        /// <summary>The ok button of the XR question the app shows.</summary>
        static MrtkCheckboxButtonLink OkButton() => UnityEngine.GameObject.Find("PopupArea")?.GetComponentsInChildren<MrtkCheckboxButtonLink>()
            .FirstOrDefault(b => b.name == "okButton" && b.gameObject.activeInHierarchy);
    }
}
