/*
 * Sends and receives munition detonation events as Netcode named messages, and spawns the matching
 * effect prefab on the map surface under the received location. OnNetworkSpawn registers
 * ReceiveMessage under a fixed message name, and OnNetworkDespawn removes it. A client's
 * SendMessage goes only to the server, which relays it to every client; each receiver that is not
 * headless then looks up the prefab by name and instantiates it. The payload is the name as a
 * 64-byte fixed string followed by a location, both copied raw, so SendMessage and ReceiveMessage
 * must keep the same field order.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Utility.EffectsMapper;
using Microsoft.Extensions.Logging;
using System;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Managers.SystemMessage
{
    [AbsLog]
    public class MunitionDetonationMessagingSystem : NetworkBehaviour
    {
        /// <summary>
        /// Size in bytes given to the writer in SendMessage; the fixed-string name and the location
        /// written there must fit within it.
        /// </summary>
        private const int DefaultNonFragmentedMessageMaxSize = 1296;

        /// <summary>
        /// Lazy, so the logger is only fetched on first use; OnRuntimeInitializeOnLoadMethod may
        /// swap in a fresh Lazy.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MunitionDetonationMessagingSystem>());

        private const string MessageName = "MunitionDetonationMessage";

        [SerializeField] private MunitionDetonationMapper munitionMapper;

        #region Unity Lifecycle

        /// <summary>
        /// Messages with this name are only handled here once the object has spawned and registered
        /// the handler.
        /// </summary>
        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            NetworkManager.CustomMessagingManager.RegisterNamedMessageHandler(MessageName, ReceiveMessage);
        }

        public override void OnNetworkDespawn()
        {
            // The messaging manager may already be gone at shutdown, so unregistering is skipped
            // then.
            if (null != NetworkManager.CustomMessagingManager)
            {
                NetworkManager.CustomMessagingManager.UnregisterNamedMessageHandler(MessageName);
            }
            base.OnNetworkDespawn();
        }

        /// <summary>
        /// Runs at subsystem registration, before any scene loads, so a static logger kept from an
        /// earlier play session is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // If the logger was already loaded, reload it.
            if(_loggerLazy.IsValueCreated)
            {

#pragma warning disable IDE0057
                _loggerLazy = new(() => ZLog.GetLogger<MunitionDetonationMessagingSystem>());
#pragma warning restore IDE0057

            }
        }

        private static ILogger Logger => _loggerLazy.Value;

        #endregion

        /// <summary>
        /// Reads the name, then the location, in the order SendMessage writes them. Traced cases: a
        /// host receiving from a remote client relays and returns, then shows the effect when its
        /// own relayed copy arrives with the server's id; a plain client receiving the relay shows
        /// the effect directly.
        /// </summary>
        private void ReceiveMessage(ulong senderId, FastBufferReader messagePayload)
        {
            messagePayload.ReadValueSafe(out ForceNetworkSerializeByMemcpy<FixedString64Bytes> receivedMessageMunitionName);
            messagePayload.ReadValueSafe(out ForceNetworkSerializeByMemcpy<NetworkLocation> receivedMessageLocation);

            // A dedicated server logs the message; a host also acts as a client and so shows
            // the effect.
            if (IsServer && !IsHost)
            {
                Logger.Trace(this, $"Server received GUID ({receivedMessageMunitionName.Value}) from client ({senderId})");
            }

            // The server relays a client's detonation to everyone.
            if (IsServer && senderId != NetworkManager.ServerClientId)
            {
                // Because IsServer is true, SendMessage broadcasts to all clients, including the
                // one that sent it; that client only sees its own detonation through this echo,
                // since sending does not spawn anything locally.
                SendMessage(receivedMessageMunitionName.Value, receivedMessageLocation.Value);

                // A host shows the effect when its own copy of the relayed message arrives.
                if (IsHost)
                {
                    return;
                }
            }

            // Headless builds skip the visual effect.
            if (!PlatformUtils.IsRunningHeadless)
            {
                CreateMunitionDetonation(receivedMessageMunitionName, receivedMessageLocation);
            }
        }

		public void SendMessage(string munitionName, NetworkLocation location)
		{
            SendMessage(new FixedString64Bytes(munitionName), location);
        }

        public void SendMessage(FixedString64Bytes munitionName, NetworkLocation location)
        {
            ForceNetworkSerializeByMemcpy<FixedString64Bytes> serializableMessageMunitionName = new(munitionName);
            ForceNetworkSerializeByMemcpy<NetworkLocation> serializableMessageLocation = new(location);

			// Allocator.Temp memory is freed by the using block below.
			FastBufferWriter writer = new(DefaultNonFragmentedMessageMaxSize, Allocator.Temp);
            CustomMessagingManager customMessagingManager = NetworkManager.CustomMessagingManager;

            // FastBufferWriter is "ref struct", and using guarantee we call Dispose, particularly in case exceptions are thrown, however as of C# 8.0 we can use 'using' statement instead.
            using (writer)
            {
                writer.WriteValueSafe(serializableMessageMunitionName);
                writer.WriteValueSafe(serializableMessageLocation);

                // Depending on if we are the server or client....
                if (IsServer)
                {
                    customMessagingManager.SendNamedMessageToAll(MessageName, writer, NetworkDelivery.ReliableSequenced);
                }
                else
                {
                    customMessagingManager.SendNamedMessage(MessageName, NetworkManager.ServerClientId, writer, NetworkDelivery.ReliableSequenced);
                }
            }
        }

        private void CreateMunitionDetonation(ForceNetworkSerializeByMemcpy<FixedString64Bytes> receivedMessageMunitionName, ForceNetworkSerializeByMemcpy<NetworkLocation> receivedMessageLocation)
        {
            Logger.Trace(this, $"Creating Munitions Detonation of type {receivedMessageMunitionName.Value} at {receivedMessageLocation.Value}");

            // The received location is first projected onto the surface, then converted to a world
            // position for the spawn.
            var location = LocationMapService.Instance.GetSurfaceLocationAtLocation(receivedMessageLocation.Value.ToLocation());
            var worldPos = LocationMapService.Instance.MapToWorldPosition(location);
            var munitionObject = munitionMapper.GetMunitionObject(receivedMessageMunitionName.Value.ToString());

            // When the mapper returns no prefab for the name, nothing is spawned; the effect is
            // placed with no rotation.
            if (munitionObject != null)
            {
                Instantiate(munitionObject, worldPos, Quaternion.identity);
            }
            
        }
        
    }
}
