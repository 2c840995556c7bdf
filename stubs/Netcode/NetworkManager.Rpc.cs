// Stand-in for the RPC half of Netcode for GameObjects (what its IL post-processor writes into each [Rpc], [ServerRpc] and
// [ClientRpc] method, and the messages that carry them): works out which peers a call targets, sends it to them with its
// arguments, and runs the method where it is meant to run, with the real sender in its RpcParams/ServerRpcParams.
// A client's [Rpc] to other clients goes through the server, which passes it on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Collections;
using UnityEngine;

namespace Unity.Netcode
{
    public partial class NetworkManager
    {
        private static (NetworkBehaviour behaviour, string name) s_Executing;

        /// <summary>
        /// Called by the prologue of an RPC method (stubs/Netcode/CodeGen). True when the body is not to run now: it runs
        /// elsewhere, or was run here through the method itself with the sender filled in.
        /// </summary>
        internal static bool InterceptRpc(NetworkBehaviour behaviour, string name, object[] args)
        {
            if (s_Executing.behaviour == behaviour && s_Executing.name == name)
            {
                s_Executing = default;
                return false;
            }
            var manager = behaviour.NetworkManager;
            // Before the session runs, or on an object that is not spawned, the call stays a plain call.
            if (manager == null || !manager.IsListening || !behaviour.IsSpawned)
                return false;
            var rpc = RpcMethod.Find(behaviour.GetType(), name);
            return rpc != null && manager.SendRpc(behaviour, rpc, args);
        }

        private bool SendRpc(NetworkBehaviour behaviour, RpcMethod rpc, object[] args)
        {
            var local = LocalClientId;
            if (!IsServer && rpc.RequireOwnership && behaviour.OwnerClientId != local)
            {
                Debug.LogError($"[Netcode] Only the owner can invoke {rpc.Method.Name}, which requires ownership.");
                return true;
            }
            BaseRpcTarget target;
            switch (rpc.Kind)
            {
                case RpcMethod.RpcKind.ServerRpc:
                    target = new BaseRpcTarget(SendTo.Server);
                    break;
                case RpcMethod.RpcKind.ClientRpc:
                    if (!IsServer)
                    {
                        Debug.LogError($"[Netcode] Only the server can invoke the ClientRpc {rpc.Method.Name}.");
                        return true;
                    }
                    var ids = rpc.ClientRpcTargets(args);
                    target = ids != null ? new BaseRpcTarget(SendTo.SpecifiedInParams, ids.ToArray()) : new BaseRpcTarget(SendTo.ClientsAndHost);
                    break;
                default:
                    target = rpc.Target(args);
                    break;
            }
            bool here;
            if (IsServer)
            {
                var (self, remotes) = Resolve(target, behaviour.OwnerClientId, local);
                foreach (var clientId in remotes)
                    SendRpcMessage(clientId, behaviour, rpc, args, local, null);
                here = self;
            }
            else
            {
                here = target.Kind switch
                {
                    SendTo.Server or SendTo.Authority or SendTo.NotMe => false,
                    SendTo.Owner => behaviour.OwnerClientId == local,
                    SendTo.NotOwner => behaviour.OwnerClientId != local,
                    SendTo.SpecifiedInParams => target.ClientIds.Contains(local) != target.Exclude,
                    _ => true
                };
                var onlyHere = target.Kind == SendTo.Me || target.Kind == SendTo.SpecifiedInParams && !target.Exclude && target.ClientIds.All(id => id == local);
                if (!onlyHere)
                    SendRpcMessage(ServerClientId, behaviour, rpc, args, local, target);
            }
            if (!here)
                return true;
            // A deferred local call runs in the next frame; else the body runs here at once (a client's own call through the
            // method, so that its params name it as sender).
            if (rpc.DeferLocal(args))
            {
                var deferred = rpc.WithSender(args, local);
                m_Pending.Enqueue(() =>
                {
                    if (behaviour != null && behaviour.IsSpawned)
                        Invoke(behaviour, rpc, deferred);
                });
                return true;
            }
            if (local == ServerClientId || !rpc.TakesSender)
                return false;
            Invoke(behaviour, rpc, rpc.WithSender(args, local));
            return true;
        }

        /// <summary>
        /// The peers a target names, seen from the server: whether the server runs it itself, and the remote clients to send it to
        /// (the original sender left out, as it ran its own share).
        /// </summary>
        private (bool self, List<ulong> remotes) Resolve(BaseRpcTarget target, ulong owner, ulong sender)
        {
            var everyone = new List<ulong> { ServerClientId };
            everyone.AddRange(m_Observers);
            IEnumerable<ulong> peers = target.Kind switch
            {
                SendTo.Everyone => everyone,
                SendTo.Server or SendTo.Authority => new[] { ServerClientId },
                SendTo.NotServer or SendTo.NotAuthority => m_Observers,
                SendTo.ClientsAndHost => IsHost ? everyone : m_Observers,
                SendTo.Owner => new[] { owner },
                SendTo.NotOwner => everyone.Where(id => id != owner),
                SendTo.Me => new[] { sender },
                SendTo.NotMe => everyone.Where(id => id != sender),
                _ => target.Exclude ? everyone.Where(id => !target.ClientIds.Contains(id)) : target.ClientIds
            };
            var list = peers.Distinct().ToList();
            var self = list.Contains(ServerClientId) && (sender == ServerClientId || target.Kind != SendTo.Me);
            return (self, list.Where(id => id != ServerClientId && id != sender && m_Observers.Contains(id)).ToList());
        }

        /// <summary>[object id][behaviour index][method][sender][route: the target the server is to resolve, or none][arguments].</summary>
        private void SendRpcMessage(ulong clientId, NetworkBehaviour behaviour, RpcMethod rpc, object[] args, ulong sender, BaseRpcTarget route)
        {
            Send(clientId, MessageType.Rpc, w =>
            {
                w.WriteRaw(behaviour.NetworkObjectId);
                w.WriteRaw(behaviour.NetworkBehaviourId);
                w.WriteValueSafe(rpc.Name);
                w.WriteRaw(sender);
                w.WriteRaw(route != null);
                if (route != null)
                {
                    w.WriteRaw((byte)route.Kind);
                    w.WriteRaw(route.Exclude);
                    var ids = route.ClientIds ?? Array.Empty<ulong>();
                    w.WriteRaw(ids.Count);
                    foreach (var id in ids)
                        w.WriteRaw(id);
                }
                rpc.WriteArguments(w, args);
            });
        }

        private void ReceiveRpc(FastBufferReader reader, ulong from)
        {
            var networkObjectId = reader.ReadRaw<ulong>();
            var behaviourId = reader.ReadRaw<ushort>();
            reader.ReadValueSafe(out string name);
            var written = reader.ReadRaw<ulong>();
            var sender = IsServer ? from : written;
            BaseRpcTarget route = null;
            if (reader.ReadRaw<bool>())
            {
                var kind = (SendTo)reader.ReadRaw<byte>();
                var exclude = reader.ReadRaw<bool>();
                var ids = new ulong[reader.ReadRaw<int>()];
                for (var i = 0; i < ids.Length; i++)
                    ids[i] = reader.ReadRaw<ulong>();
                route = new BaseRpcTarget(kind, ids, exclude);
            }
            // This stub drops, with a warning, an RPC whose network object is not spawned here
            // yet. Netcode for GameObjects defers such a message until the object spawns, and
            // drops it only when the spawn timeout in the NetworkConfig runs out.
            if (!SpawnManager.SpawnedObjects.TryGetValue(networkObjectId, out var networkObject))
            {
                Debug.LogWarning($"[Netcode] RPC {name} for network object {networkObjectId}, which is not spawned here: dropped.");
                return;
            }
            var behaviour = networkObject.GetNetworkBehaviourAtOrderIndex(behaviourId);
            var rpc = behaviour != null ? RpcMethod.Find(behaviour.GetType(), name) : null;
            if (rpc == null)
            {
                Debug.LogWarning($"[Netcode] RPC {name} not found on network object {networkObjectId}: dropped.");
                return;
            }
            var args = rpc.ReadArguments(reader, sender);
            if (IsServer && rpc.RequireOwnership && networkObject.OwnerClientId != sender)
                return;
            var here = true;
            if (IsServer && route != null)
            {
                var (self, remotes) = Resolve(route, networkObject.OwnerClientId, sender);
                foreach (var clientId in remotes)
                    SendRpcMessage(clientId, behaviour, rpc, args, sender, null);
                here = self;
            }
            if (here)
                Invoke(behaviour, rpc, args);
        }

        private static void Invoke(NetworkBehaviour behaviour, RpcMethod rpc, object[] args)
        {
            s_Executing = (behaviour, rpc.Name);
            try
            {
                rpc.Method.Invoke(behaviour, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            finally
            {
                s_Executing = default;
            }
        }
    }

    /// <summary>One RPC method of a NetworkBehaviour type: how it targets, and how its arguments go over the wire.</summary>
    internal sealed class RpcMethod
    {
        internal enum RpcKind
        {
            Rpc,
            ServerRpc,
            ClientRpc
        }

        private static readonly Dictionary<(Type, string), RpcMethod> s_Methods = new Dictionary<(Type, string), RpcMethod>();
        private static readonly Dictionary<Type, (Action<FastBufferWriter, object> write, Func<FastBufferReader, object> read)> s_Serializers =
            new Dictionary<Type, (Action<FastBufferWriter, object>, Func<FastBufferReader, object>)>();

        internal readonly MethodInfo Method;
        internal readonly string Name;
        internal readonly RpcKind Kind;
        internal readonly bool RequireOwnership;
        private readonly RpcAttribute m_Attribute;
        private readonly Type[] m_Types;

        private RpcMethod(MethodInfo method, string name, RpcAttribute attribute)
        {
            Method = method;
            Name = name;
            m_Attribute = attribute;
            Kind = attribute is ServerRpcAttribute ? RpcKind.ServerRpc : attribute is ClientRpcAttribute ? RpcKind.ClientRpc : RpcKind.Rpc;
            RequireOwnership = attribute is ServerRpcAttribute serverRpc ? serverRpc.RequireOwnership : attribute.RequireOwnership;
            m_Types = method.GetParameters().Select(p => p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType).ToArray();
        }

        /// <summary>The RPC a prologue names ("Method/parameter count"), from the type up through its bases.</summary>
        internal static RpcMethod Find(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out var found))
                    return found;
                var slash = name.LastIndexOf('/');
                var methodName = name.Substring(0, slash);
                var count = int.Parse(name.Substring(slash + 1));
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    var method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == count && m.IsDefined(typeof(RpcAttribute), true));
                    if (method != null)
                        found = new RpcMethod(method, name, method.GetCustomAttribute<RpcAttribute>(true));
                }
                return s_Methods[(type, name)] = found;
            }
        }

        /// <summary>Whether the method has params that say who sent it.</summary>
        internal bool TakesSender => m_Types.Any(t => t == typeof(RpcParams) || t == typeof(ServerRpcParams));

        /// <summary>Whether a call that runs on this peer waits for the next frame: the params' LocalDeferMode, else the attribute's DeferLocal.</summary>
        internal bool DeferLocal(object[] args)
        {
            var index = Array.IndexOf(m_Types, typeof(RpcParams));
            var mode = index >= 0 ? ((RpcParams)args[index]).Send.LocalDeferMode : LocalDeferMode.Default;
            return mode == LocalDeferMode.Default ? m_Attribute.DeferLocal : mode == LocalDeferMode.Defer;
        }

        internal BaseRpcTarget Target(object[] args)
        {
            var target = m_Attribute.Target;
            if (target == SendTo.SpecifiedInParams || m_Attribute.AllowTargetOverride)
            {
                var index = Array.IndexOf(m_Types, typeof(RpcParams));
                if (index >= 0 && ((RpcParams)args[index]).Send.Target is BaseRpcTarget given)
                    return given;
            }
            return new BaseRpcTarget(target);
        }

        internal IReadOnlyList<ulong> ClientRpcTargets(object[] args)
        {
            var index = Array.IndexOf(m_Types, typeof(ClientRpcParams));
            return index >= 0 ? ((ClientRpcParams)args[index]).Send.TargetClientIds : null;
        }

        internal object[] WithSender(object[] args, ulong sender)
        {
            var result = (object[])args.Clone();
            for (var i = 0; i < m_Types.Length; i++)
            {
                if (m_Types[i] == typeof(RpcParams))
                {
                    var value = (RpcParams)result[i];
                    value.Receive = new RpcReceiveParams { SenderClientId = sender };
                    result[i] = value;
                }
                else if (m_Types[i] == typeof(ServerRpcParams))
                {
                    var value = (ServerRpcParams)result[i];
                    value.Receive = new ServerRpcReceiveParams { SenderClientId = sender };
                    result[i] = value;
                }
            }
            return result;
        }

        private static bool IsParams(Type type) => type == typeof(RpcParams) || type == typeof(ServerRpcParams) || type == typeof(ClientRpcParams);

        internal void WriteArguments(FastBufferWriter writer, object[] args)
        {
            for (var i = 0; i < m_Types.Length; i++)
                if (!IsParams(m_Types[i]))
                    Serializer(m_Types[i]).write(writer, args[i]);
        }

        internal object[] ReadArguments(FastBufferReader reader, ulong sender)
        {
            var args = new object[m_Types.Length];
            for (var i = 0; i < m_Types.Length; i++)
                args[i] = IsParams(m_Types[i]) ? Activator.CreateInstance(m_Types[i]) : Serializer(m_Types[i]).read(reader);
            return WithSender(args, sender);
        }

        private static (Action<FastBufferWriter, object> write, Func<FastBufferReader, object> read) Serializer(Type type)
        {
            lock (s_Serializers)
            {
                if (!s_Serializers.TryGetValue(type, out var serializer))
                {
                    var write = typeof(RpcMethod).GetMethod(nameof(WriteValue), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
                    var read = typeof(RpcMethod).GetMethod(nameof(ReadValue), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(type);
                    serializer = s_Serializers[type] = ((Action<FastBufferWriter, object>)write.CreateDelegate(typeof(Action<FastBufferWriter, object>)),
                        (Func<FastBufferReader, object>)read.CreateDelegate(typeof(Func<FastBufferReader, object>)));
                }
                return serializer;
            }
        }

        private static void WriteValue<T>(FastBufferWriter writer, object value)
        {
            var typed = (T)value;
            NetworkVariableSerialization<T>.Write(writer, ref typed);
        }

        private static object ReadValue<T>(FastBufferReader reader)
        {
            var value = default(T);
            NetworkVariableSerialization<T>.Read(reader, ref value);
            return value;
        }
    }
}
