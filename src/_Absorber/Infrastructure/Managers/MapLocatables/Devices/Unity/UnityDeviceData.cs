/*
 * Holds per-device message routing and the latest message of each type. Before any scene loads, a
 * static step builds the list of known message ids. It takes each message name in the common
 * protobuf descriptor, prefixes it with "Osproto" and keeps it if it parses as a MessageId; for
 * example "WeaponFired" becomes MessageId.OsprotoWeaponFired. Each instance then registers a no-op
 * delegate for every known id. Incoming messages invoke that id's delegate and then replace the
 * cached latest message. Dispose empties both dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity
{
    [AbsLog]
    public class UnityDeviceData : IDisposable
    {
        public readonly string DeviceId;
        public readonly string DeviceModel;
        private static readonly ILogger Logger = ZLog.GetLogger<UnityDeviceData>();
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void BootstrapReflection()
        {
            CommonReflection.Descriptor.MessageTypes.Select(messageType => messageType.Name).ToList().ForEach(messageName =>
            {
                // Names with no matching MessageId value are skipped silently, so those messages
                // never get a dictionary entry.
                if (Enum.TryParse("Osproto" + messageName, out MessageId messageId))
                {
                    MessageIdList.Add(messageId);
                }
            });
        }

        public UnityDeviceData(string deviceId, string deviceModel)
        {
            DeviceId = deviceId; 
            DeviceModel = deviceModel;
            foreach (var item in MessageIdList)
            {
                // A no-op start means every known id has a delegate, so invoking it never hits
                // null, and ids outside the list are never routed.
                MessageEventDictionary.Add(item, _ => { });
            }
        }
        public readonly Dictionary<MessageId, MessageReceived> MessageEventDictionary = new();
        public readonly Dictionary<MessageId, IMessage> CurrentMessageDictionary = new();
        public Location GhostLocation { get; set; }
        public IPEndPoint IpEndpoint { get; set; }

        public void MessageReceivedHandler(IMessage message)
        {
            var messageId = OsProtoMessageParser.GetMessageId(message);
            // Unknown ids are dropped before caching, so CurrentMessageDictionary only ever holds
            // ids registered at construction.
            if (!MessageEventDictionary.TryGetValue(messageId, out var deviceMessage)) return;
            // The delegate runs before the cache is updated, so a handler reading
            // CurrentMessageDictionary still sees the previous message of this type.
            deviceMessage(message);
            CurrentMessageDictionary[messageId] = message;
        }
        
        public void ResponseReceiveHandler(RequestRoutes route, GenericResponse resp)
        {
            // Only timeouts are logged; every other result is ignored here.
            switch (resp.Result)
            {
                case Result.Timeout:
                    Logger.ZLogWarning($"Timeout on {route} with {resp.Description}!");
                    break;
            }
        }

        public void Dispose()
        {
            MessageEventDictionary.Clear();
            CurrentMessageDictionary.Clear();
        }

        private static readonly List<MessageId> MessageIdList = new();
        public delegate void MessageReceived(IMessage message);
    }
}
