/*
 * Converts a notification protocol message into a NetworkedSeverity. The protocol severity is
 * narrowed to a byte and cast to the core Severity enum, and MessageProcessor returns the result.
 */
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.SeveritySwapper.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Unity.Netcode;
using UnityEngine;
using Severity = _Absorber.Core.Devices.Messages.MessageStructs.Severity;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Notification
{
    public class DeviceNotificationMessageHandler : DeviceMessageHandler
    {
        /// <summary>
        /// This id picks this handler for notification messages.
        /// </summary>
        public override MessageId MessageType => MessageId.OsprotoNotification;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // This is a direct cast, so any message that is not a Notification throws here instead
            // of returning a default.
            var notification = (global::Absorber.Protocol.Notification)msg;

            // Passes the protocol severity through as a byte, so the numeric values of both enums
            // must stay aligned.
            return new NetworkedSeverity()
            {
                severity = (Severity)(byte)notification.Severity
            };
        }
    }
}
