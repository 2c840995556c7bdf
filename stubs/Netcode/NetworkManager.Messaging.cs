// Stand-in for the messaging of Unity.Netcode.NetworkManager (Netcode for GameObjects): what server and clients send each
// other over the NetworkTransport, one message a transport payload ([byte type][body]), handled on the main thread.
// Server: connection request -> approval callback -> approved (client id) + synchronize (scenes, spawned objects with their
// variables) or the refusal's reason and a disconnect; then spawns, despawns, ownership, parents, variable deltas, RPCs,
// named/unnamed messages, scene events and the server time. A client takes the synchronize (loading the server's scenes
// first), answers SynchronizeComplete and counts as connected; while it loads a scene, later messages wait their turn.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;
using UnityEngine;

namespace Unity.Netcode
{
    public partial class NetworkManager
    {
        internal enum MessageType : byte
        {
            ConnectionRequest,
            ConnectionApproved,
            DisconnectReason,
            Synchronize,
            SynchronizeComplete,
            PeerConnected,
            PeerDisconnected,
            Spawn,
            Despawn,
            ChangeOwner,
            Parent,
            Variables,
            Rpc,
            NamedMessage,
            UnnamedMessage,
            SceneEvent,
            TimeSync
        }

        /// <summary>Remote clients that were sent the synchronize: they get every later object message.</summary>
        private readonly List<ulong> m_Observers = new List<ulong>();
        private readonly List<(ulong clientId, ConnectionApprovalResponse response)> m_PendingApprovals = new List<(ulong, ConnectionApprovalResponse)>();
        private readonly Queue<(MessageType type, ulong sender, byte[] body)> m_Deferred = new Queue<(MessageType, ulong, byte[])>();
        private bool m_ConnectedToServer;
        private int m_Busy;
        private double m_ServerTimeOffset;
        private double m_LastTimeSync;

        private void ResetMessaging()
        {
            m_Observers.Clear();
            m_PendingApprovals.Clear();
            m_Deferred.Clear();
            m_ConnectedToServer = false;
            m_Busy = 0;
            m_ServerTimeOffset = 0;
            m_LastTimeSync = 0;
        }

        /// <summary>The remote clients that get object messages (none on a client or without a transport).</summary>
        internal IReadOnlyList<ulong> Observers => m_Observers;

        internal bool HasRemotePeers => IsServer ? m_Observers.Count > 0 : m_ConnectedToServer;

        internal void Send(ulong clientId, MessageType type, Action<FastBufferWriter> write)
        {
            var transport = NetworkConfig.NetworkTransport;
            if (transport == null)
                return;
            var writer = new FastBufferWriter(256, Allocator.Temp, int.MaxValue);
            writer.WriteRaw((byte)type);
            write(writer);
            // Every message goes out ReliableSequenced, one transport payload each. Netcode
            // batches its messages and lets an RPC choose unreliable delivery.
            transport.Send(clientId, new ArraySegment<byte>(writer.ToArray()), NetworkDelivery.ReliableSequenced);
            writer.Dispose();
        }

        /// <summary>To every remote client that takes object messages, but the one left out.</summary>
        internal void SendToObservers(MessageType type, Action<FastBufferWriter> write, ulong? except = null)
        {
            foreach (var clientId in m_Observers.ToList())
                if (clientId != except)
                    Send(clientId, type, write);
        }

        private void SendDisconnectReason(ulong clientId, string reason)
        {
            if (!string.IsNullOrEmpty(reason))
                Send(clientId, MessageType.DisconnectReason, w => w.WriteValueSafe(reason));
        }

        private void PollTransport()
        {
            var transport = NetworkConfig.NetworkTransport;
            if (transport == null)
                return;
            while (IsListening)
            {
                if (m_Busy == 0 && m_Deferred.Count > 0)
                {
                    var deferred = m_Deferred.Dequeue();
                    Handle(deferred.type, deferred.sender, deferred.body);
                    continue;
                }
                var networkEvent = transport.PollEvent(out var clientId, out var payload, out _);
                if (networkEvent == NetworkEvent.Nothing)
                    return;
                switch (networkEvent)
                {
                    case NetworkEvent.Connect when !IsServer:
                        m_ConnectedToServer = true;
                        Send(ServerClientId, MessageType.ConnectionRequest, w => w.WriteBlob(NetworkConfig.ConnectionData ?? new byte[0]));
                        break;
                    case NetworkEvent.Disconnect when IsServer:
                        OnRemoteClientDisconnected(clientId);
                        break;
                    case NetworkEvent.Disconnect:
                        OnLocalClientDisconnected();
                        break;
                    case NetworkEvent.Data when payload.Count > 0:
                        var type = (MessageType)payload.Array[payload.Offset];
                        var body = payload.Skip(1).ToArray();
                        if (m_Busy > 0 && !IsServer)
                            m_Deferred.Enqueue((type, clientId, body));
                        else
                            Handle(type, clientId, body);
                        break;
                }
            }
        }

        private void Handle(MessageType type, ulong sender, byte[] body)
        {
            using var reader = new FastBufferReader(body, Allocator.Temp);
            try
            {
                if (IsServer)
                    HandleOnServer(type, sender, reader);
                else
                    HandleOnClient(type, reader);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void HandleOnServer(MessageType type, ulong sender, FastBufferReader reader)
        {
            if (type == MessageType.ConnectionRequest)
            {
                OnConnectionRequest(sender, reader.ReadBlob());
                return;
            }
            if (!m_ConnectedClients.ContainsKey(sender))
                return;
            switch (type)
            {
                case MessageType.SynchronizeComplete:
                    OnClientSynchronized(sender);
                    break;
                case MessageType.Variables:
                    SpawnManager.ReadVariables(reader, sender);
                    break;
                case MessageType.Rpc:
                    ReceiveRpc(reader, sender);
                    break;
                case MessageType.NamedMessage:
                case MessageType.UnnamedMessage:
                    CustomMessagingManager.Receive(type == MessageType.NamedMessage, sender, reader);
                    break;
                case MessageType.SceneEvent:
                    SceneManager.ReceiveOnServer(reader, sender);
                    break;
            }
        }

        private void HandleOnClient(MessageType type, FastBufferReader reader)
        {
            switch (type)
            {
                case MessageType.ConnectionApproved:
                    LocalClientId = reader.ReadRaw<ulong>();
                    // This offset ignores the time the message spent in transit. Netcode's time
                    // system adds the transport's round-trip time to its estimate of the server
                    // time.
                    m_ServerTimeOffset = reader.ReadRaw<double>() - (Time.unscaledTimeAsDouble - m_StartTime);
                    var count = reader.ReadRaw<int>();
                    for (var i = 0; i < count; i++)
                        AddPeer(reader.ReadRaw<ulong>());
                    AddPeer(LocalClientId);
                    IsApproved = true;
                    break;
                case MessageType.DisconnectReason:
                    reader.ReadValueSafe(out string reason);
                    DisconnectReason = reason;
                    break;
                case MessageType.Synchronize:
                    Synchronize(reader);
                    break;
                case MessageType.PeerConnected:
                    var peer = reader.ReadRaw<ulong>();
                    AddPeer(peer);
                    OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.PeerConnected, ClientId = peer });
                    break;
                case MessageType.PeerDisconnected:
                    var gone = reader.ReadRaw<ulong>();
                    m_ConnectedClients.Remove(gone);
                    OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.PeerDisconnected, ClientId = gone });
                    break;
                case MessageType.Spawn:
                    SpawnManager.ReadSpawn(reader);
                    break;
                case MessageType.Despawn:
                    SpawnManager.ReadDespawn(reader);
                    break;
                case MessageType.ChangeOwner:
                    SpawnManager.ReadOwner(reader);
                    break;
                case MessageType.Parent:
                    SpawnManager.ReadParent(reader);
                    break;
                case MessageType.Variables:
                    SpawnManager.ReadVariables(reader, ServerClientId);
                    break;
                case MessageType.Rpc:
                    ReceiveRpc(reader, ServerClientId);
                    break;
                case MessageType.NamedMessage:
                case MessageType.UnnamedMessage:
                    CustomMessagingManager.Receive(type == MessageType.NamedMessage, ServerClientId, reader);
                    break;
                case MessageType.SceneEvent:
                    SceneManager.ReceiveOnClient(reader);
                    break;
                case MessageType.TimeSync:
                    m_ServerTimeOffset = reader.ReadRaw<double>() - (Time.unscaledTimeAsDouble - m_StartTime);
                    break;
            }
        }

        private void AddPeer(ulong clientId)
        {
            if (!m_ConnectedClients.ContainsKey(clientId))
                m_ConnectedClients[clientId] = new NetworkClient { ClientId = clientId, NetworkManager = this, IsConnected = true, IsApproved = true };
        }

        // ---- server: connection approval and synchronization

        private void OnConnectionRequest(ulong clientId, byte[] payload)
        {
            if (m_ConnectedClients.ContainsKey(clientId) || m_PendingApprovals.Any(p => p.clientId == clientId))
                return;
            var response = new ConnectionApprovalResponse { Approved = true, CreatePlayerObject = NetworkConfig.PlayerPrefab != null };
            if (NetworkConfig.ConnectionApproval && ConnectionApprovalCallback != null)
                ConnectionApprovalCallback(new ConnectionApprovalRequest { ClientNetworkId = clientId, Payload = payload }, response);
            if (response.Pending)
                m_PendingApprovals.Add((clientId, response));
            else
                FinishRemoteApproval(clientId, response);
        }

        private void FinishPendingApprovals()
        {
            foreach (var pending in m_PendingApprovals.Where(p => !p.response.Pending).ToList())
            {
                m_PendingApprovals.Remove(pending);
                FinishRemoteApproval(pending.clientId, pending.response);
            }
        }

        /// <summary>
        /// A refused client is told the reason and disconnected. An approved one gets its player object (spawned before it
        /// takes object messages, so it arrives with the rest), its id and the synchronize.
        /// </summary>
        private void FinishRemoteApproval(ulong clientId, ConnectionApprovalResponse response)
        {
            if (!response.Approved)
            {
                SendDisconnectReason(clientId, response.Reason);
                NetworkConfig.NetworkTransport.DisconnectRemoteClient(clientId);
                return;
            }
            m_ConnectedClients[clientId] = new NetworkClient { ClientId = clientId, NetworkManager = this, IsConnected = true, IsApproved = true };
            if (response.CreatePlayerObject)
                SpawnManager.SpawnPlayerObject(clientId, response.PlayerPrefabHash, response.Position, response.Rotation);
            // What changed before is sent to the others now: the newcomer's synchronize holds it already.
            SpawnManager.SendDirtyVariables();
            var peers = m_ConnectedClients.Keys.Where(id => id != clientId).ToList();
            Send(clientId, MessageType.ConnectionApproved, w =>
            {
                w.WriteRaw(clientId);
                w.WriteRaw(ServerTime.Time);
                w.WriteRaw(peers.Count);
                foreach (var peer in peers)
                    w.WriteRaw(peer);
            });
            Send(clientId, MessageType.Synchronize, w =>
            {
                SceneManager.WriteSynchronize(w);
                SpawnManager.WriteSynchronize(w, clientId);
            });
            m_Observers.Add(clientId);
            SceneManager.OnClientJoined(clientId);
        }

        /// <summary>The client has the server's scenes and objects: now it counts as connected, here and for the other clients.</summary>
        private void OnClientSynchronized(ulong clientId)
        {
            SceneManager.RaiseSynchronizeComplete(clientId);
            OnClientConnectedCallback?.Invoke(clientId);
            OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientConnected, ClientId = clientId });
            SendToObservers(MessageType.PeerConnected, w => w.WriteRaw(clientId), clientId);
        }

        // ---- client: synchronization

        /// <summary>Loads the server's scenes that are not loaded here, then spawns the server's objects and reports back.</summary>
        private void Synchronize(FastBufferReader reader)
        {
            var scenes = SceneManager.ReadSynchronize(reader);
            var objects = new FastBufferReader(reader, Allocator.Temp, reader.Length - reader.Position, reader.Position);
            m_Busy++;
            SceneManager.LoadForSynchronize(scenes, () =>
            {
                if (!IsListening)
                    return;
                m_Busy--;
                SpawnManager.ReadSynchronize(objects);
                IsConnectedClient = true;
                Send(ServerClientId, MessageType.SynchronizeComplete, w => { });
                OnClientConnectedCallback?.Invoke(LocalClientId);
                OnConnectionEvent?.Invoke(this, new ConnectionEventData { EventType = ConnectionEvent.ClientConnected, ClientId = LocalClientId });
                SceneManager.RaiseSynchronizeComplete(LocalClientId);
            });
        }

        /// <summary>While a client loads the server's scenes, the messages that follow wait (they may name objects of those scenes).</summary>
        internal void BeginBusy() => m_Busy++;

        internal void EndBusy() => m_Busy--;

        // ---- both: network variables

        private void SendDirtyVariables()
        {
            if (IsServer)
            {
                SpawnManager.SendDirtyVariables();
                var now = Time.unscaledTimeAsDouble;
                if (m_Observers.Count > 0 && now - m_LastTimeSync >= 1)
                {
                    m_LastTimeSync = now;
                    SendToObservers(MessageType.TimeSync, w => w.WriteRaw(ServerTime.Time));
                }
            }
            else if (IsConnectedClient)
                SpawnManager.SendDirtyVariables();
        }
    }

    internal static class NetworkMessageExtensions
    {
        internal static void WriteBlob(this FastBufferWriter writer, byte[] bytes)
        {
            writer.WriteRaw(bytes.Length);
            writer.WriteBytesSafe(bytes);
        }

        internal static byte[] ReadBlob(this FastBufferReader reader)
        {
            var bytes = new byte[reader.ReadRaw<int>()];
            reader.ReadBytesSafe(ref bytes, bytes.Length);
            return bytes;
        }
    }
}
