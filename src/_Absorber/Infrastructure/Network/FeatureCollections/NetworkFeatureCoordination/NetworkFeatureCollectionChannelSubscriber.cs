/*
 * Subscribes a client to a numbered NativeFeature data channel, using the same constant as
 * NetworkFeatureCollectionChannelPublisher so the two ends match; all receiving behaviour comes
 * from the base subscriber.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.NetworkChannels;
using Absorber;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCoordination
{
    [AbsLog]
    public class NetworkFeatureCollectionChannelSubscriber : NetworkDataChannelSubscriber<NativeFeature>
    {
        public NetworkFeatureCollectionChannelSubscriber(ulong clientNetworkId, ushort channelId) 
            : base(clientNetworkId, 0x21CF7E6B, channelId) { }

        #region Logger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only a logger already created in an earlier play session is replaced, because static
            // fields can survive when Unity skips domain reload.
            if(_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(ZLog.GetLogger<NetworkFeatureCollectionChannelSubscriber>);
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkFeatureCollectionChannelSubscriber>);

        #endregion
    }
}
