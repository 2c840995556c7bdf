/*
 * Pairs the force-identifier handler with the NetworkedForceIdentifier value type in the generic
 * device receiver. An update triggers no local work here.
 */
using Cysharp.Threading.Tasks;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.ForceIdentifier
{
    /// <summary>
    /// Only the server keeps this value; no local state changes when it arrives.
    /// </summary>
    public class ForceIdentifierMessageReceiver : DeviceMessageReceiver<NetworkedForceIdentifier, ForceIdentifierMessageHandler>
    {
        /// <summary>
        /// True means updates are processed on the server only, as in the heading and home-pin
        /// receivers. The damage-state receiver returns false instead.
        /// </summary>
        protected override bool ServerUpdateOnly => true;
        /// <summary>
        /// The body is empty, so both the previous and the new identifier are ignored.
        /// </summary>
        protected override void ProcessMessageUpdate(
            NetworkedForceIdentifier previousValue, NetworkedForceIdentifier newValue) { }
    }
    
}
