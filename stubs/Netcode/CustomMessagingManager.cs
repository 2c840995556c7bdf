// Stand-in for Unity.Netcode.CustomMessagingManager (Netcode for GameObjects): named and unnamed messages between the
// peers: a message for this peer (the server on a server, client 0 on a host) reaches the local handlers on the next frame,
// one for another peer goes over the transport (the server to its clients, a client to the server).
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace Unity.Netcode
{
    public class CustomMessagingManager
    {
        public delegate void UnnamedMessageDelegate(ulong clientId, FastBufferReader reader);

        public delegate void HandleNamedMessageDelegate(ulong senderClientId, FastBufferReader messagePayload);

        public event UnnamedMessageDelegate OnUnnamedMessage;

        private readonly NetworkManager m_NetworkManager;
        private readonly Dictionary<string, HandleNamedMessageDelegate> m_NamedHandlers = new Dictionary<string, HandleNamedMessageDelegate>();

        internal CustomMessagingManager(NetworkManager networkManager)
        {
            m_NetworkManager = networkManager;
        }

        public void RegisterNamedMessageHandler(string name, HandleNamedMessageDelegate callback) => m_NamedHandlers[name] = callback;

        public void UnregisterNamedMessageHandler(string name) => m_NamedHandlers.Remove(name);

        public void SendUnnamedMessage(ulong clientId, FastBufferWriter messageBuffer, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced) =>
            Deliver(clientId, messageBuffer, reader => InvokeUnnamedMessage(SenderId, reader));

        /// <summary>Every handler of OnUnnamedMessage reads the message from its start.</summary>
        private void InvokeUnnamedMessage(ulong senderId, FastBufferReader reader)
        {
            var handlers = OnUnnamedMessage;
            if (handlers == null)
                return;
            var start = reader.Position;
            foreach (UnnamedMessageDelegate handler in handlers.GetInvocationList())
            {
                reader.Seek(start);
                handler(senderId, reader);
            }
        }

        public void SendUnnamedMessage(IReadOnlyList<ulong> clientIds, FastBufferWriter messageBuffer, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced)
        {
            foreach (var clientId in clientIds)
                SendUnnamedMessage(clientId, messageBuffer, networkDelivery);
        }

        public void SendUnnamedMessageToAll(FastBufferWriter messageBuffer, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced)
        {
            RequireServer();
            SendUnnamedMessage(m_NetworkManager.ConnectedClientsIds, messageBuffer, networkDelivery);
        }

        public void SendNamedMessage(string messageName, ulong clientId, FastBufferWriter messageStream, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced) =>
            Deliver(clientId, messageStream, reader => InvokeNamedMessage(messageName, SenderId, reader), messageName);

        private void InvokeNamedMessage(string messageName, ulong senderId, FastBufferReader reader)
        {
            if (m_NamedHandlers.TryGetValue(messageName, out var handler))
                handler(senderId, reader);
        }

        /// <summary>A named ([name][payload]) or unnamed ([payload]) message a peer sent.</summary>
        internal void Receive(bool named, ulong senderId, FastBufferReader reader)
        {
            var name = string.Empty;
            if (named)
                reader.ReadValueSafe(out name);
            using var payload = new FastBufferReader(reader.ReadBlob(), Allocator.Temp);
            if (named)
                InvokeNamedMessage(name, senderId, payload);
            else
                InvokeUnnamedMessage(senderId, payload);
        }

        public void SendNamedMessage(string messageName, IReadOnlyList<ulong> clientIds, FastBufferWriter messageStream, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced)
        {
            foreach (var clientId in clientIds)
                SendNamedMessage(messageName, clientId, messageStream, networkDelivery);
        }

        public void SendNamedMessageToAll(string messageName, FastBufferWriter messageStream, NetworkDelivery networkDelivery = NetworkDelivery.ReliableSequenced)
        {
            RequireServer();
            SendNamedMessage(messageName, m_NetworkManager.ConnectedClientsIds, messageStream, networkDelivery);
        }

        /// <summary>Sender as seen by the receiver: the server, or the local client when this peer is only a client.</summary>
        private ulong SenderId => m_NetworkManager.IsServer ? NetworkManager.ServerClientId : m_NetworkManager.LocalClientId;

        private void RequireServer()
        {
            if (!m_NetworkManager.IsServer)
                throw new InvalidOperationException("Clients cannot send messages to all clients; only the server can.");
        }

        /// <summary>
        /// Copies the message now: a message for this peer reaches its handlers on the next frame; one for a remote peer (a
        /// client of this server, or the server of this client) is sent to it, with the name of a named message.
        /// </summary>
        private void Deliver(ulong clientId, FastBufferWriter messageBuffer, Action<FastBufferReader> receive, string messageName = null)
        {
            if (!m_NetworkManager.IsListening)
                throw new NotListeningException("The NetworkManager is not listening; start a server, host or client first.");
            var bytes = messageBuffer.ToArray();
            if (clientId == NetworkManager.ServerClientId && m_NetworkManager.IsServer)
            {
                m_NetworkManager.Enqueue(() =>
                {
                    using var reader = new FastBufferReader(bytes, Allocator.Temp);
                    receive(reader);
                });
                return;
            }
            var remote = m_NetworkManager.IsServer ? m_NetworkManager.Observers.Contains(clientId) : clientId == NetworkManager.ServerClientId;
            if (!remote)
                return;
            m_NetworkManager.Send(clientId, messageName != null ? NetworkManager.MessageType.NamedMessage : NetworkManager.MessageType.UnnamedMessage, w =>
            {
                if (messageName != null)
                    w.WriteValueSafe(messageName);
                w.WriteBlob(bytes);
            });
        }
    }
}
