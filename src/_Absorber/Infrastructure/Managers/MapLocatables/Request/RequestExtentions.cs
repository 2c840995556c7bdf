/*
 * Extension methods that turn device and scenario commands into protocol request messages and pass
 * them to ConnectionUnityWrapper.SendRequest with a route from RequestRoutes. The UnityDevice
 * extensions send through the singleton ConnectionUnityWrapper to the device's own DeviceData.
 * Most of them put the device id, with its prefix removed by GetDeviceIdWithoutPrefix, into the
 * request. The ConnectionUnityWrapper extensions instead address the simulation server, building
 * an IPEndPoint from SimulationIP and IMessageRequestPort in the application settings on every
 * call. Each Send method builds one request and sends it once; nothing here waits for or handles a
 * reply.
 */
using _Absorber.Core.Devices.Ghost;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Jobs.Utility;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Absorber.Protocol;
using _Absorber.Settings.Templates;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Net;
using Unity.Mathematics;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Request
{
    [AbsLog]
    public static class RequestExtentions
    {
        /// <summary>
        /// Created on first use, so ZLog is asked for the logger only when something is actually
        /// logged.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger(nameof(RequestExtentions)));
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// At SubsystemRegistration, before scenes load, a logger created in an earlier play
        /// session is dropped and the Lazy is rebuilt, for the case where static fields survive
        /// between sessions.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated == true)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger(nameof(RequestExtentions)));
        }


        /// <summary>
        /// Returns the text after the first colon in DeviceId; "sim:42" gives IndexOf 3, numChars 4
        /// and Substring(4, 2) = "42", while "a:b:c" gives "b:c".
        /// </summary>
        public static string GetDeviceIdWithoutPrefix(this UnityDevice device)
        {
            int numChars = device.DeviceId.IndexOf(":") + 1;
            // With no colon, IndexOf returns -1 and numChars is 0; the id is logged as broken and
            // an empty string is returned, which callers put into the request as it is.
            if (numChars == 0)
            {
                Logger.ZLogWarning($"Device id {device.DeviceId} is broken");
                return string.Empty;
            }
            // Length - numChars counts the characters after the colon, so both the prefix and the
            // colon itself are dropped.
            return device.DeviceId.Substring(numChars, device.DeviceId.Length - numChars);
        }
        /// <summary>
        /// ghost supplies the target longitude, latitude and altitude, and the request labels them
        /// as CoordinateFrame.GlobalMsl.
        /// </summary>
        public static void SendLocationRequest(this UnityDevice device, IDeviceGhost ghost)
        {
            // LocationMapService's elevation offset for this device is narrowed to float and
            // subtracted from the ghost altitude; an altitude of 150 with an offset of 30 sends
            // 120.
            float externalOffset = (float)MonoBehaviourSingleton<LocationMapService>.Instance.GetElevationOffset(device);

            GoToLocationRequest request = new GoToLocationRequest
            {
                DeviceId = device.GetDeviceIdWithoutPrefix(),
                Longitude = ghost.MapCoords.Longitude,
                Latitude = ghost.MapCoords.Latitude,
                Altitude = ghost.MapCoords.Altitude - externalOffset,
                Frame = CoordinateFrame.GlobalMsl
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.GoToLocation, device.DeviceData, request);
        }

        public static void SendGimbalRequest(this UnityDevice device, Quaternion rotation)
        {
            // ConversionHelper converts the Unity quaternion before its x, y, z and w are copied
            // out; only the converted components are sent.
            quaternion oldRot = _Absorber.Core.Utility.MathUtils.ConversionHelper.UnityToOsprotoQuaternion(rotation);

            GimbalRotationRequest request = new GimbalRotationRequest
            {
                DeviceId = device.GetDeviceIdWithoutPrefix(),
                Qx = oldRot.value.x,
                Qy = oldRot.value.y,
                Qz = oldRot.value.z,
                Qw = oldRot.value.w
            };

            // Routed to the device's DeviceData endpoint, like the other UnityDevice requests.
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.GimbalRotation, device.DeviceData, request);
        }

        /// <summary>
        /// The parameter order is lat then lon; alt is sent as given, without the elevation offset
        /// that SendLocationRequest subtracts.
        /// </summary>
        public static void SendROIRequest(this UnityDevice device, double lat, double lon, float alt)
        {
            SetGimbalROIRequest request = new SetGimbalROIRequest
            {
                Longitude = lon,
                Latitude = lat,
                Altitude = alt,
                DeviceId = device.GetDeviceIdWithoutPrefix()
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.SetGimbalRoi, device.DeviceData, request);
        }

        /// <summary>
        /// alt goes into RelativeAltitude unchanged.
        /// </summary>
        public static void SendTakeoffRequest(this UnityDevice device, float alt)
        {
            TakeoffRequest request = new TakeoffRequest
            {
                DeviceId = device.GetDeviceIdWithoutPrefix(),
                RelativeAltitude = alt
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.Takeoff, device.DeviceData, request);
        }

        /// <summary>
        /// Only the latitude and longitude of landLoc are sent; useCurrentLoc travels next to them
        /// as a separate flag.
        /// </summary>
        public static void SendLandRequest(this UnityDevice device, Location landLoc, bool useCurrentLoc = false)
        {
            LandRequest request = new LandRequest
            {
                DeviceId = device.GetDeviceIdWithoutPrefix(),
                Latitude = landLoc.Latitude,
                Longitude = landLoc.Longitude,
                UseCurrentLocation = useCurrentLoc
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.Land, device.DeviceData, request);
        }

        /// <summary>
        /// Hold and RTL requests carry only the device id with its prefix removed.
        /// </summary>
        public static void SendHoldRequest(this UnityDevice device)
        {
            HoldRequest request = new HoldRequest
            {
                DeviceId = device.GetDeviceIdWithoutPrefix()
            };
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.Hold, device.DeviceData, request);
        }

        public static void SendRTLRequest(this UnityDevice device)
        {
            RtlRequest request = new RtlRequest
            {
                DeviceId = device.GetDeviceIdWithoutPrefix()
            };
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.Rtl, device.DeviceData, request);
        }

        /// <summary>
        /// The request body is empty; the destination comes from the settings, and the send goes
        /// through the singleton ConnectionUnityWrapper instance.
        /// </summary>
        public static void SendIsAliveRequest(this ConnectionUnityWrapper connection)
        {
            IsAliveRequest request = new IsAliveRequest
            {
            };
            AppSettings SETTINGS = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings;
            string ip = SETTINGS.ServerSettings.SimulationIP;
            int port = SETTINGS.ServerSettings.IMessageRequestPort;
            // IPAddress.Parse throws FormatException when SimulationIP is not an IP literal, and
            // IPEndPoint throws when the port is outside 0 to 65535; either way the request is not
            // sent.
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.IsAlive, destination, request);
        }

        /// <summary>
        /// scenarioId is sent as its decimal string, so 7 becomes "7".
        /// </summary>
        public static void SendPlayScenarioRequest(this ConnectionUnityWrapper connection, int scenarioId)
        {
            PlayScenarioRequest request = new PlayScenarioRequest
            {
                ScenarioId = scenarioId.ToString() ?? ""
            };

            // Settings are read from ApplicationSettingsManager on every call, so a changed
            // SimulationIP or port takes effect on the next request.
            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            // Sent through the connection argument, unlike SendIsAliveRequest, which uses the
            // singleton.
            connection.SendRequest(RequestRoutes.PlayScenario, destination, request);
        }

        /// <summary>
        /// Same flow as SendPlayScenarioRequest, with the pause route.
        /// </summary>
        public static void SendPauseScenarioRequest(this ConnectionUnityWrapper connection, int scenarioId)
        {
            PauseScenarioRequest request = new PauseScenarioRequest
            {
                ScenarioId = scenarioId.ToString() ?? ""
            };

            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            connection.SendRequest(RequestRoutes.PauseScenario, destination, request);
        }

        /// <summary>
        /// This device overload sends the stop request to the device's DeviceData; the
        /// ConnectionUnityWrapper overload sends the same request to the simulation server.
        /// </summary>
        public static void SendStopScenarioRequest(this UnityDevice device, int scenarioId)
        {
            StopScenarioRequest request = new StopScenarioRequest
            {
                ScenarioId = scenarioId.ToString() ?? ""
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.StopScenario, device.DeviceData, request);
        }
        public static void SendStopScenarioRequest(this ConnectionUnityWrapper connection, int scenarioId)
        {
            StopScenarioRequest request = new StopScenarioRequest
            {
                ScenarioId = scenarioId.ToString() ?? ""
            };

            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            connection.SendRequest(RequestRoutes.StopScenario, destination, request);
        }


        /// <summary>
        /// Same split as SendStopScenarioRequest: this overload targets DeviceData and the next one
        /// the simulation server.
        /// </summary>
        public static void SendRestartScenarioRequest(this UnityDevice device, int scenarioId)
        {
            RestartScenarioRequest request = new RestartScenarioRequest
            {
                ScenarioId = scenarioId.ToString() ?? ""
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.RestartScenario, device.DeviceData, request);
        }
        public static void SendRestartScenarioRequest(this ConnectionUnityWrapper connection, int scenarioId)
        {
            RestartScenarioRequest request = new RestartScenarioRequest
            {
                ScenarioId = scenarioId.ToString() ?? ""
            };

            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);
    

            connection.SendRequest(RequestRoutes.RestartScenario, destination, request);
        }

        /// <summary>
        /// scenarioID and entiyID are passed through as given, with no check for null or empty
        /// values here.
        /// </summary>
        public static void SendDespawnObjectRequest(this ConnectionUnityWrapper connection, string scenarioID, string entiyID)
        {
            DespawnObjectRequest request = new DespawnObjectRequest
            {
                ScenarioId = scenarioID,
                EntityId = entiyID
            };

            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            connection.SendRequest(RequestRoutes.DespawnObject, destination, request);

        }
        /// <summary>
        /// Unlike SendLocationRequest, no elevation offset is subtracted from loc.Altitude.
        /// </summary>
        public static void SendMoveObjectRequest(this ConnectionUnityWrapper connection, string entityID, Location loc, float heading, string scenarioId)
        {

            MoveObjectRequest request = new MoveObjectRequest
            {
                ScenarioId = scenarioId,
                EntityId = entityID,
                Latitude = loc.Latitude,
                Longitude = loc.Longitude,
                Altitude = loc.Altitude,
                Heading = heading
            };

            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            connection.SendRequest(RequestRoutes.MoveObject, destination, request);
        }
        /// <summary>
        /// The caller supplies entityID; the same ScenarioId and EntityId fields appear in the
        /// MoveObject and DespawnObject requests.
        /// </summary>
        public static void SendSpawnObjectRequest(this ConnectionUnityWrapper connection, Location loc, float heading, string objectModel, string scenarioId, string entityID)
        {

            SpawnObjectRequest request = new SpawnObjectRequest
            {
                Altitude = loc.Altitude,
                Latitude = loc.Latitude,
                Longitude = loc.Longitude,
                Heading = heading,
                ObjectModel = objectModel,
                ScenarioId = scenarioId,
                EntityId = entityID
            };

            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            connection.SendRequest(RequestRoutes.SpawnObject, destination, request);

        }
        /// <summary>
        /// The numeric arguments arrive as int and are cast to uint, so they must be zero or
        /// positive; under default unchecked arithmetic, -1 would become 4294967295. Optional
        /// parameters fill the request when the caller omits them.
        /// </summary>
        public static void SendArtilleryStrikeRequest(
            this ConnectionUnityWrapper connection,
            string artilleryStrikeType,
            Location location,
            int radius,
            int rounds,
            int guns,
            int roundsDelay = 0,
            int reload = 0,
            int startDelay = 0,
            string planeType = "vbs2_gb_raf_gr4",
            int planeDirection = 180,
            string conditionCommand = "true")
        {
            // Create the artillery strike request
            var request = new ArtilleryStrikeRequest
            {
                StrikeType = artilleryStrikeType,
                Latitude = location.Latitude,
                Longitude = location.Longitude,
                Altitude = location.Altitude,
                Radius = (uint)radius,
                Rounds = (uint)rounds,
                Guns = (uint)guns,
                RoundsDelay = (uint)roundsDelay,
                Reload = (uint)reload,
                StartDelay = (uint)startDelay,
                PlaneType = planeType,
                PlaneDirection = (uint)planeDirection,
                ConditionCommand = conditionCommand
            };
            string ip = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.SimulationIP;
            int port = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings.ServerSettings.IMessageRequestPort;
            IPEndPoint destination = new IPEndPoint(IPAddress.Parse(ip), port);

            connection.SendRequest(RequestRoutes.ArtilleryStrike, destination, request);
        }
        /// <summary>
        /// Video requests put the device id, with its prefix removed, into CameraId rather than
        /// DeviceId.
        /// </summary>
        public static void SendPlayVideoRequest(this UnityDevice device)
        {
            PlayVideoRequest request = new PlayVideoRequest
            {
                CameraId = device.GetDeviceIdWithoutPrefix()
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.PlayVideo, device.DeviceData, request);
        }

        public static void SendStopVideoRequest(this UnityDevice device)
        {
            StopVideoRequest request = new StopVideoRequest
            {
                CameraId = device.GetDeviceIdWithoutPrefix()
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.StopVideo, device.DeviceData, request);
        }

        /// <summary>
        /// degreeDelta is split by component: x goes to Pan, y to Tilt and z to Zoom.
        /// </summary>
        public static void SendPTZRequest(this UnityDevice device, Vector3 degreeDelta)
        {
            PtzControlRequest request = new PtzControlRequest
            {
                CameraId = device.GetDeviceIdWithoutPrefix(),
                Pan = degreeDelta.x,
                Tilt = degreeDelta.y,
                Zoom = degreeDelta.z
            };

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.PtzControl, device.DeviceData, request);
        }
    }
}
