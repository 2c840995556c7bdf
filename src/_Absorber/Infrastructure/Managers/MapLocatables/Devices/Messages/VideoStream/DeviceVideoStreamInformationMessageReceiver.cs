/*
 * Keeps a device's video stream information on its map locatable owner, and lets a server-side
 * override URL replace the stream the device reports. The server watches the owner's properties: a
 * MapLocatableVideoStreamProperty with a URL writes an override into network variables that
 * everyone can read, and an empty URL clears it. Each message update, and each change of the
 * override data on any peer, pushes the resulting information into the owner's cached value. The
 * override takes precedence while it is active.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream
{
    [AbsLog]
    public partial class DeviceVideoStreamInformationMessageReceiver :
        DeviceMessageReceiver<NetworkVideoStreamInformation, DeviceVideoStreamInformationMessageHandler>
    {
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<DeviceVideoStreamInformationMessageReceiver>);

        /// <summary>
        /// Everyone can read it but only the server writes it; the server resets it on despawn.
        /// </summary>
        private readonly NetworkAbsVariable<NetworkObjectReference> _videoObjectReference =
            new NetworkAbsVariable<NetworkObjectReference>(
                new NetworkObjectReference(),
                NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        /// <summary>
        /// The server sets this while an override URL is active. ProcessMessageUpdate honours it
        /// only if _overrideData also has a URI.
        /// </summary>
        private readonly NetworkVariable<bool> _overrideState =
            new NetworkVariable<bool>(false,
                NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        private readonly NetworkAbsVariable<NetworkVideoStreamInformation> _overrideData =
            new NetworkAbsVariable<NetworkVideoStreamInformation>(new NetworkVideoStreamInformation(),
                NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);

        /// <summary>
        /// While true, ProcessMessageUpdate ignores all updates; despawn resets it.
        /// </summary>
        private bool _errorState = false;

        protected override bool ServerUpdateOnly => false;

        protected override bool MapDistanceFilter => false;

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            
            _overrideData.OnValueChanged += OnOverrideDataChanged;
        }

        private void OnOverrideDataChanged(NetworkVideoStreamInformation previousValue,
            NetworkVideoStreamInformation newValue)
        {
            // An empty URI marks a cleared override. It is not pushed to the owner, so the
            // previous cached value stays.
            if (!string.IsNullOrEmpty(newValue.VideoStreamUri) && Owner != null)
            {
                Owner.UpdateMapLocatableCachedValue(newValue);
            }
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _overrideData.OnValueChanged -= OnOverrideDataChanged;

            // Only the server may write these variables, so clients skip the reset.
            if (IsServer)
            {
                _videoObjectReference.Value = new NetworkObjectReference();
                _overrideData.Value = new NetworkVideoStreamInformation();
            }

            _errorState = false;
        }

        protected override void ProcessMessageUpdate(NetworkVideoStreamInformation previousValue,
            NetworkVideoStreamInformation newValue)
        {
            if (Owner == null || _errorState)
            {
                return;
            }
            
            // Example: the device reports stream A while the server holds override B with a URI,
            // so B is cached instead of A.
            if (_overrideState.Value && !string.IsNullOrEmpty(_overrideData.Value.VideoStreamUri))
            {
                newValue = _overrideData.Value;
            }

            Owner.UpdateMapLocatableCachedValue(newValue);
        }

        protected override void OnFullyBuilt()
        {
            base.OnFullyBuilt();

            if (Owner == null)
            {
                return;
            }

            // The property subscription waits until the object is fully built, and happens only
            // when an owner exists.
            Owner.LocatableProperties.OnPropertiesUpdated += OnPropertiesChanged;
        }

        private void OnPropertiesChanged()
        {
            // Only the server turns properties into override variables; clients receive the result
            // through the network.
            if (Owner == null || !IsServer)
            {
                return;
            }

            if (!Owner.LocatableProperties.TryGetValueOfProperty(out MapLocatableVideoStreamProperty overrideVideoOverrideProperty))
            {
                return;
            }

            if (!string.IsNullOrEmpty(overrideVideoOverrideProperty.VideoUrl))
            {
                // The override has a fixed 1280 by 720 resolution; stream id, bitrate and frame
                // rate stay at their defaults.
                var overrideDevice = new NetworkVideoStreamInformation
                {
                    VideoStreamUri = overrideVideoOverrideProperty.VideoUrl, 
                    HorizontalResolution = 1280,
                    VerticalResolution = 720
                };
                _overrideState.Value = true;
                // The message variable also gets the override, so the cached value matches it
                // whether or not ProcessMessageUpdate swaps in _overrideData.
                MessageDataNetworkVariable.Value = overrideDevice;
                _overrideData.Value = overrideDevice;
                Logger.Information(this, $"Received override url of {overrideVideoOverrideProperty.VideoUrl} from network!");
            }
            else
            {
                // Clearing leaves MessageDataNetworkVariable holding the last override until the
                // device sends new stream information.
                _overrideState.Value = false;
                _overrideData.Value = new NetworkVideoStreamInformation();
                Logger.Information(this, $"Cleared override url from network!");
            }
        }
    }
}
