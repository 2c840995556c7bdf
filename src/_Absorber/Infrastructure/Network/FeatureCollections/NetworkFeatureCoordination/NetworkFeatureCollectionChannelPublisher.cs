/*
 * Publishes NativeFeature values on a numbered network data channel, supplying the base publisher
 * with each value's serialized size.
 */
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network.NetworkChannels;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Network.FeatureCollections.NetworkFeatureCoordination
{
    public class NetworkFeatureCollectionChannelPublisher : NetworkDataChannelPublisher<NativeFeature>
    {
        /// <summary>
        /// The same constant is passed by NetworkFeatureCollectionChannelSubscriber, so both ends
        /// of a channel share it and channelId.
        /// </summary>
        public NetworkFeatureCollectionChannelPublisher(ushort channelId) 
            : base(0x21CF7E6B, channelId) { }

        protected override int CalculateValueSize(in NativeFeature valueToCalculate)
        {
            //If it's a default, return the max size
            if (valueToCalculate.FeatureId == default && valueToCalculate.FeatureProperties == default && !valueToCalculate.FeatureGeometry.IsValid)
                return 31;
            return valueToCalculate.SizeOf();
        }
    }
}
