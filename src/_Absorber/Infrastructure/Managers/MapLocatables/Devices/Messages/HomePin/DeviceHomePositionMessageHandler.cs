/*
 * Converts home-position protocol messages into networked locations. When the active map uses the
 * ellipsoid, it adds a geoid undulation to the altitude. InitMessageHandler reads that map setting
 * once and zeroes the sampled offset, and OnReset zeroes the offset too. MessageProcessor then
 * samples the undulation at each message's latitude and longitude and adds it to the reported
 * altitude. For other maps the offset stays zero.
 */
using System;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.GeoidHeightsDotNet;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Maps.ActiveMap;
using UnityEngine;
using UnityEngine.Scripting;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.HomePin
{
    [AbsLog(LogCategory.Devices)]
    public class DeviceHomePositionMessageHandler : DeviceMessageHandler
    {
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DeviceHomePositionMessageHandler>);
        private static ILogger Logger => _loggerLazy.Value;
        
        private float _sampledMsl;
        private bool _useGeodeticOffset;
        
        public override MessageId MessageType => MessageId.OsprotoHomePosition;

        /// <summary>
        /// Runs at play start. With domain reload off, a cached logger would survive from the
        /// previous session, so it is replaced here.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new(ZLog.GetLogger<DeviceHomePositionMessageHandler>);
        }
        
        public override void InitMessageHandler(UnityDevice unityDevice)
        {
            base.InitMessageHandler(unityDevice);
            _useGeodeticOffset = ActiveMap.Current.IsMapEllipsoid;
            _sampledMsl = 0;
        }
        
        public override void OnReset()
        {
            base.OnReset();
            _sampledMsl = 0;
        }
        
        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // A message of any other type logs a warning and yields a default location instead of
            // throwing.
            if (msg is not HomePosition homePosition)
            {
                Logger.ZLogWarning($"Could not parse IMessage into a HomePosition message!");
                return new NetworkLocation();
            }
            
            // Sampled for each message because the undulation varies with position. Example:
            // altitude 100 with an undulation of 30 at that point gives 130.
            if (_useGeodeticOffset)
                _sampledMsl = (float)GeoidHeights.Undulation(homePosition.Latitude, homePosition.Longitude);
            
            return new NetworkLocation
            {
                Altitude = homePosition.Altitude + _sampledMsl,
                Latitude = homePosition.Latitude,
                Longitude = homePosition.Longitude
            };
        }

    }
}
