/*
 * On the server, messages passed to SyncIMessageToClients go into a concurrent queue. Update
 * drains that queue every frame and sends each message to clients as an unreliable client RPC
 * carrying the device id, the payload bytes and the topic. Once its scene is loaded, each client
 * rebuilds an AbsorberMessage from those parts and hands it to ConnectionUnityWrapper. Requests go
 * the other way: a client serializes a protobuf IMessage and calls a server RPC keyed by device id
 * or by IP endpoint. The server parses the message back by route and passes it to
 * ConnectionUnityWrapper.SendRequest.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using _Absorber.Core.Managers.ServerConnection;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices;
using _Absorber.OsProto;
using Absorber.Protocol;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Core.Managers.Scene;
using Google.Protobuf;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Network.Maps
{
    /// <summary>
    /// Server to Client Synchronization Manager will serialize the incoming IMessage and sync it to active clients
    /// </summary>
    public class NetworkIMessageRPC : AbsorberNetworkSingleton<NetworkIMessageRPC>
    {
        /// <summary>
        /// Only SyncIMessageToClients fills this queue, and only on the server; Update empties it.
        /// ConcurrentQueue lets callers enqueue without extra locking.
        /// </summary>
        private ConcurrentQueue<IServerConnection.AbsorberMessage> queuedMessages = 
            new ConcurrentQueue<IServerConnection.AbsorberMessage>();
        
        // This is a bit weird, because we cannot use AbsorberNetworkSingleton.IsServer at the Awake/OnEnable time
        // and there is no need to call Server RPC on client AND server since is server can also process its payload
        // Therefor it will be easier to use this static property method to assert if juuuust our server is active (server is here, client are not) 
        static bool IsServerStatic => Initialized && Instance.IsServer;

        /// <summary>
        /// Server to All Clients to Sync a MessageObject
        /// </summary>
        /// <param name="msg"></param>
        public static void SyncIMessageToClients(IServerConnection.AbsorberMessage msg)
        {
            // Before the singleton is initialized, or on a client, the message is dropped silently
            // instead of being queued.
            if(!IsServerStatic) return;

            Instance.queuedMessages.Enqueue(msg);
        }

        private void Update()
        {
            while(!queuedMessages.IsEmpty)
            {
                // A failed TryDequeue ends this frame's drain, and anything left is sent on the
                // next Update.
                if(!queuedMessages.TryDequeue(out var msg)) return;
                
                // Metadata must be a Dictionary<string, object> whose "topic" entry holds a boxed
                // MessageId. Otherwise the cast or the lookup throws out of Update, and the
                // remaining messages wait for the next frame.
                var msgId = (MessageId) ((Dictionary<string, object>) msg.metadata)["topic"];
                    
                // Only the device id, payload and topic are sent; other metadata such as the
                // endpoint stays on the server.
                Instance.SyncIMessage_ClientRpc(msg.deviceId, msg.serializedMessage, msgId);
            }
        }

        /// <summary>
        /// With unreliable delivery, messages may be lost or reordered and are not retried. A host
        /// also receives client RPCs, which is why IsServer is checked first.
        /// </summary>
        [ClientRpc(Delivery = RpcDelivery.Unreliable)]
        void SyncIMessage_ClientRpc(string deviceId, byte[] serializedMessage, MessageId messageId)
        {
            // Only Clients
            if(IsServer) return;

            // While We May PreLoad The Scene At the Old Device Manager Server (maybe this is too much)
            // We do this check so clients do not react to Presparsed Payload before loading the scene
            // this also prevents a huge load/execution of catasthropic negotiation at the network setup phase
            if(!SceneState.IsSceneLoaded) return;
            
            // Metadata is rebuilt in the same shape the server read it: the topic as a MessageId,
            // and the endpoint as null because the client has none.
            var msg = new IServerConnection.AbsorberMessage
            {
                deviceId = deviceId,
                serializedMessage = serializedMessage,
                metadata = new Dictionary<string, object>()
                {
                    {"topic", messageId},
                    {"endpoint", null},
                }
            };
            
            ConnectionUnityWrapper.Instance.HandleMessage(msg);
        }

        /// <summary>
        /// Sends a request to the server from a client using a custom IMessage
        /// </summary>
        /// <param name="route"></param>
        /// <param name="deviceId"></param>
        /// <param name="msg"></param>
        public void SendRequestToServer(RequestRoutes route, string deviceId, IMessage msg)
        {
            // Protobuf bytes do not carry the concrete message type, so the server recovers it
            // from route; route must match msg's type.
            byte[] sMsg = msg.ToByteArray();
            SendRequestToServer_ServerRpc(route, deviceId, sMsg);
        }
        
        /// <summary>
        /// Sends a request to the server from a client using a custom IMessage
        /// </summary>
        /// <param name="route"></param>
        /// <param name="endpoint"></param>
        /// <param name="msg"></param>
        public void SendRequestToServer(RequestRoutes route, IPEndPoint endpoint, IMessage msg)
        {
            byte[] sMsg = msg.ToByteArray();
            // The endpoint travels as address text plus port, and the server rebuilds the
            // IPEndPoint from them.
            SendRequestToServerEndPoint_ServerRpc(route, endpoint.Address.ToString(), endpoint.Port, sMsg);
        }
        
        
        /// <summary>
        /// Only the Server Can Send A Request to the connection Logic
        /// Relayed By NetCode Wrapper Connection Request With NetCode Serialized DeviceData Proxy
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void SendRequestToServer_ServerRpc(RequestRoutes route, string deviceId, byte[] serializedMessage)
        {
            // Only the server itself can Request to the connection loop!
            if (!IsServer)
                return;
            
            // Get the Simulated IMessage
            var msg = OsProtoMessageParser.ParseRequest(route, serializedMessage);
            
            // Get Device Reference Needed For Server Connection Manager Loop 
            var device = DeviceManager.Instance.GetDeviceDataById(deviceId);
            
            // We use the ConnectionLoop as an Interface for the message
            ConnectionUnityWrapper.Instance.SendRequest(route, device, msg);
            
        }
        
        /// <summary>
        /// Same As SendRequestToServer_ServerRpc except receiving as we are at the Network Location
        /// </summary>
        [ServerRpc(RequireOwnership = false)]
        public void SendRequestToServerEndPoint_ServerRpc(RequestRoutes route, string addr, int port, byte[] serializedMessage)
        {
            // Only the server itself can Request to the connection loop!
            if (!IsServer)
                return;
            
            // Get the Simulated IMessage
            var msg = OsProtoMessageParser.ParseRequest(route, serializedMessage);

            // IPAddress.Parse throws FormatException on text that is not an IPv4 or IPv6 address;
            // text from Address.ToString() parses back.
            var endpoint = new IPEndPoint(IPAddress.Parse(addr), port);
            
            // We use the ConnectionLoop as an Interface for the message
            ConnectionUnityWrapper.Instance.SendRequest(route, endpoint, msg);
        }
    }
}
