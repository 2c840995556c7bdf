/*
 * Server-side component that listens for one protobuf message type on a device and turns each
 * message into a network-serializable struct, which it raises through OnMessageHandled.
 * InitMessageHandler stores the owner and stops with an error on any non-server peer. On the
 * server it adds MessageHandler to the owner's per-type delegate and replays any message already
 * stored for that type. Subclasses supply MessageType and the conversion in MessageProcessor.
 * OnReset, which OnDestroy also calls, unhooks that delegate, clears the owner and drops every
 * event subscriber, so InitMessageHandler must run again before the handler is reused.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using Absorber.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract
{
    [AbsLog("")]
    public abstract class DeviceMessageHandler : SerializedMonoBehaviour
    {
        public delegate void MessageData(INetworkSerializable data);
        
        public abstract MessageId MessageType { get; }
        
        protected UnityDevice owner;
        public UnityDevice Owner => owner;
        
        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DeviceMessageHandler>);
        private static ILogger Logger => _loggerLazy.Value;

        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // At subsystem registration, a logger left over from an earlier run is replaced by a
            // fresh lazy so it is created again on first use.
            if (_loggerLazy.IsValueCreated) { _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<DeviceMessageHandler>); }
        }
        
        public event MessageData OnMessageHandled;
        
        private void MessageHandler(IMessage msg)
        {
            var messageData = MessageProcessor(msg);
            OnMessageHandled?.Invoke(messageData);
        }

        public virtual void InitMessageHandler(UnityDevice unityDevice)
        {
            owner = unityDevice;

            if (NetworkManager.Singleton.LocalClientId != NetworkManager.ServerClientId)
            {
                Logger.Error(this, "Message Handler on client device! Check Prefabs!");
                return;
            }

            try
            {
                // Any exception from this lookup or from the replay below is caught and only
                // logged as a warning, leaving the handler possibly unsubscribed.
                owner.DeviceData.MessageEventDictionary[MessageType] += MessageHandler;
                // Replaying the stored message right away gives a late-initialised handler the
                // device's current state without waiting for the next message.
                if (owner.DeviceData.CurrentMessageDictionary.TryGetValue(MessageType, out var message))
                    MessageHandler(message);
            }
            catch (Exception e)
            {
                Logger.Warning(this, $"Key {MessageType}: {e}");
            }
        }

        protected abstract INetworkSerializable MessageProcessor(IMessage msg);

        public virtual void OnReset()
        {
            // The key check keeps a handler whose subscription never succeeded from failing during
            // reset.
            if (owner != null && owner.DeviceData.MessageEventDictionary.ContainsKey(MessageType))
                owner.DeviceData.MessageEventDictionary[MessageType] -= MessageHandler;
            
            owner = default;

            // Clearing the event detaches all receivers, so they must subscribe again after the
            // next InitMessageHandler.
            OnMessageHandled = null;
        }

        public void OnDestroy()
        {
            OnReset();
        }
    }
}
