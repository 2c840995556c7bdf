using System.Collections.Generic;
using _Absorber.Core.Network.Utils;
using Unity.Netcode;

namespace _Absorber.Core.Network
{
    /// <summary>
    /// Network singleton that holds one value per registered component and sends all of them as a
    /// batch instead of one NetworkVariable per object. Components register on spawn with their
    /// first value, read and write it through the indexer, and deregister on despawn; every new
    /// value is handed to OnValueChangeEvent for its component. The server sends the values that
    /// changed in a frame to its clients together (a joining client gets them all); a client that
    /// owns a component sends that component's new values to the server, which passes them on.
    /// Values are kept by the component's network object and behaviour ids, so a client holds the
    /// server's value of a component that it has not spawned yet.
    /// </summary>
    public abstract class AbsorberBatchedVariableSingleton<TSelf, TComp, TVal> : AbsorberNetworkSingleton<TSelf>
        where TSelf : SerializedNetworkBehaviour
        where TComp : NetworkBehaviour
        where TVal : unmanaged
    {
        private readonly Dictionary<(ulong objectId, ushort behaviourId), TVal> _values = new();
        private readonly BatchedValues _batch = new();

        public int Count => _values.Count;

        public bool IsRegistered(TComp target) => target != null && _values.ContainsKey(Key(target));

        /// <summary>
        /// The current value of a registered component; default for one that is not registered.
        /// Setting a value that differs from the held one raises OnValueChangeEvent.
        /// </summary>
        public TVal this[TComp target]
        {
            get => target != null && _values.TryGetValue(Key(target), out var value) ? value : default;
            set
            {
                if (target == null)
                    return;

                var key = Key(target);
                if (_values.TryGetValue(key, out var current) && EqualityComparer<TVal>.Default.Equals(current, value))
                    return;

                bool isAdd = !_values.ContainsKey(key);
                _values[key] = value;
                Share(key, value);
                OnValueChangeEvent(target, value, isAdd);
            }
        }

        /// <summary>
        /// Registering an already registered component only updates its value through the indexer.
        /// </summary>
        public void Register(TComp target, TVal initialValue)
        {
            if (target == null)
                return;

            var key = Key(target);
            if (_values.ContainsKey(key))
            {
                this[target] = initialValue;
                return;
            }

            _values[key] = initialValue;
            Share(key, initialValue);
            OnValueChangeEvent(target, initialValue, true);
        }

        public void Deregister(TComp target)
        {
            if (target == null)
                return;
            var key = Key(target);
            if (_values.Remove(key) && IsSpawned && IsServer)
                _batch.Changed(key, true, default);
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _values.Clear();
        }

        protected abstract void OnValueChangeEvent(TComp target, TVal data, bool isAdd = false);

        private static (ulong, ushort) Key(TComp target) => (target.NetworkObjectId, target.NetworkBehaviourId);

        /// <summary>
        /// A new value goes out once this singleton is spawned: from the server in its next batch,
        /// from a client (for a component it owns) to the server.
        /// </summary>
        private void Share((ulong objectId, ushort behaviourId) key, TVal value)
        {
            if (!IsSpawned)
                return;
            if (IsServer)
                _batch.Changed(key, false, value);
            else
                SetValue_ServerRpc(key.objectId, key.behaviourId, value);
        }

        [Rpc(SendTo.Server, RequireOwnership = false)]
        private void SetValue_ServerRpc(ulong objectId, ushort behaviourId, TVal value, RpcParams rpcParams = default)
        {
            // Only the component's owner may set its value.
            if (Resolve(objectId, behaviourId) is { } target && target.OwnerClientId == rpcParams.Receive.SenderClientId)
                this[target] = value;
        }

        private TComp Resolve(ulong objectId, ushort behaviourId) =>
            NetworkManager != null && NetworkManager.SpawnManager != null && NetworkManager.SpawnManager.SpawnedObjects.TryGetValue(objectId, out var networkObject)
                ? networkObject.GetNetworkBehaviourAtOrderIndex(behaviourId) as TComp
                : null;

        /// <summary>
        /// A value (or its removal) the server sent: kept, and handed to OnValueChangeEvent when the
        /// component is spawned here.
        /// </summary>
        private void Receive((ulong objectId, ushort behaviourId) key, bool removed, TVal value)
        {
            if (removed)
            {
                _values.Remove(key);
                return;
            }

            bool isAdd = !_values.ContainsKey(key);
            _values[key] = value;
            if (Resolve(key.objectId, key.behaviourId) is { } target)
                OnValueChangeEvent(target, value, isAdd);
        }

        /// <summary>
        /// The batch on the wire: all values for a joining client, the frame's changes after that
        /// (each with the component's ids and whether it was removed).
        /// </summary>
        private sealed class BatchedValues : NetworkVariableBase
        {
            private readonly Dictionary<(ulong, ushort), (bool removed, TVal value)> _changes = new();

            private AbsorberBatchedVariableSingleton<TSelf, TComp, TVal> Owner => (AbsorberBatchedVariableSingleton<TSelf, TComp, TVal>)GetBehaviour();

            public void Changed((ulong, ushort) key, bool removed, TVal value)
            {
                _changes[key] = (removed, value);
                SetDirty(true);
            }

            public override void ResetDirty()
            {
                _changes.Clear();
                base.ResetDirty();
            }

            public override void WriteField(FastBufferWriter writer)
            {
                writer.WriteValueSafe(Owner._values.Count);
                foreach (var pair in Owner._values)
                    Write(writer, pair.Key, false, pair.Value);
            }

            public override void ReadField(FastBufferReader reader)
            {
                Owner._values.Clear();
                ReadDelta(reader, false);
            }

            public override void WriteDelta(FastBufferWriter writer)
            {
                writer.WriteValueSafe(_changes.Count);
                foreach (var pair in _changes)
                    Write(writer, pair.Key, pair.Value.removed, pair.Value.value);
            }

            public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
            {
                reader.ReadValueSafe(out int count);
                for (int i = 0; i < count; i++)
                {
                    reader.ReadValueSafe(out ulong objectId);
                    reader.ReadValueSafe(out ushort behaviourId);
                    reader.ReadValueSafe(out bool removed);
                    TVal value = default;
                    NetworkVariableSerialization<TVal>.Read(reader, ref value);
                    Owner.Receive((objectId, behaviourId), removed, value);
                }
            }

            private static void Write(FastBufferWriter writer, (ulong objectId, ushort behaviourId) key, bool removed, TVal value)
            {
                writer.WriteValueSafe(key.objectId);
                writer.WriteValueSafe(key.behaviourId);
                writer.WriteValueSafe(removed);
                NetworkVariableSerialization<TVal>.Write(writer, ref value);
            }
        }
    }
}
