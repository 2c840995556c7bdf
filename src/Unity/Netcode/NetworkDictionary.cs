/*
 * Networked key/value map backed by a Dictionary. Local writes go through Raise, which queues the
 * change, marks the variable dirty and fires OnDictionaryChanged. WriteDelta sends the queued
 * changes and ResetDirty empties them. WriteField and ReadField send and rebuild the full
 * contents. ReadDelta applies received changes, fires the same event for each, and with
 * keepDirtyDelta re-queues them for sending on.
 */
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    /// <summary>
    /// Networked key/value map: the writer adds, replaces and removes entries, and every change is
    /// reported through OnDictionaryChanged, here and on the peers that read it (its changes since the
    /// last send are its delta). Owners release it with Dispose when they despawn.
    /// </summary>
    public class NetworkDictionary<TKey, TValue> : NetworkVariableBase
    {
        public delegate void OnDictionaryChangedDelegate(NetworkDictionaryEvent<TKey, TValue> changeEvent);

        public event OnDictionaryChangedDelegate OnDictionaryChanged;

        /// <summary>
        /// Key order is whatever the Dictionary's enumeration gives. Nothing here depends on it,
        /// since peers rebuild by key.
        /// </summary>
        private readonly Dictionary<TKey, TValue> _entries = new();
        private readonly List<NetworkDictionaryEvent<TKey, TValue>> _changes = new();

        public NetworkDictionary(IEnumerable<KeyValuePair<TKey, TValue>> values = null,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            : base(readPerm, writePerm)
        {
            if (values == null)
                return;
            // Initial entries are stored directly: no change is recorded, the variable is not
            // marked dirty and no event fires. A repeated key keeps its last value.
            foreach (var pair in values)
                _entries[pair.Key] = pair.Value;
        }

        public int Count => _entries.Count;

        public IEnumerable<TKey> Keys => _entries.Keys;

        public IEnumerable<TValue> Values => _entries.Values;

        /// <summary>
        /// Walks the current entries as key/value pairs.
        /// </summary>
        public Dictionary<TKey, TValue>.Enumerator GetEnumerator() => _entries.GetEnumerator();

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException; writing adds or replaces it.
        /// </summary>
        public TValue this[TKey key]
        {
            get => _entries[key];
            set
            {
                CheckWrite();
                if (_entries.TryGetValue(key, out var previous))
                {
                    // Writing an equal value records no change and fires no event.
                    if (EqualityComparer<TValue>.Default.Equals(previous, value))
                        return;
                    _entries[key] = value;
                    Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Value, key, value, previous);
                    return;
                }

                _entries[key] = value;
                Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Add, key, value, default);
            }
        }

        /// <summary>
        /// Throws ArgumentException when the key is already there, like Dictionary.Add.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            CheckWrite();
            // On a duplicate key, Dictionary.Add throws before Raise, so nothing is queued or
            // reported.
            _entries.Add(key, value);
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Add, key, value, default);
        }

        public bool Remove(TKey key)
        {
            CheckWrite();
            if (!_entries.Remove(key, out var previous))
                return false;
            // The removed value travels in Value, since WriteChanges sends only Value and not
            // PreviousValue.
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Remove, key, previous, previous);
            return true;
        }

        public void Clear()
        {
            CheckWrite();
            // Clearing an empty map records nothing and fires no event.
            if (_entries.Count == 0)
                return;
            _entries.Clear();
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Clear, default, default, default);
        }

        public bool ContainsKey(TKey key) => _entries.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => _entries.TryGetValue(key, out value);

        public override void Dispose()
        {
            _entries.Clear();
            _changes.Clear();
            OnDictionaryChanged = null;
            base.Dispose();
        }

        private void Raise(NetworkDictionaryEvent<TKey, TValue>.EventType type, TKey key, TValue value, TValue previous)
        {
            var change = new NetworkDictionaryEvent<TKey, TValue>
            {
                Type = type,
                Key = key,
                Value = value,
                PreviousValue = previous
            };
            _changes.Add(change);
            // The change is queued and marked dirty before listeners run, so they see the map
            // already updated.
            SetDirty(true);
            OnDictionaryChanged?.Invoke(change);
        }

        public override void ResetDirty()
        {
            // Emptied after a send, so each delta carries only the changes made since.
            _changes.Clear();
            base.ResetDirty();
        }

        /// <summary>
        /// Entry count, then each key and value.
        /// </summary>
        public override void WriteField(FastBufferWriter writer)
        {
            writer.WriteValueSafe(_entries.Count);
            foreach (var pair in _entries)
                NetworkDictionaryEvent<TKey, TValue>.WriteEntry(writer, pair.Key, pair.Value);
        }

        public override void ReadField(FastBufferReader reader)
        {
            // Rebuilds the whole map without firing OnDictionaryChanged.
            _entries.Clear();
            reader.ReadValueSafe(out int count);
            for (var i = 0; i < count; i++)
            {
                NetworkDictionaryEvent<TKey, TValue>.ReadEntry(reader, out var key, out var value);
                _entries[key] = value;
            }
        }

        /// <summary>
        /// The changes since the last send: count, then each change's type, key and value.
        /// </summary>
        public override void WriteDelta(FastBufferWriter writer) => NetworkDictionaryEvent<TKey, TValue>.WriteChanges(writer, _changes);

        /// <summary>
        /// Replays a peer's changes with their events; the server keeps them to pass on to its other clients.
        /// </summary>
        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            reader.ReadValueSafe(out int count);
            for (var i = 0; i < count; i++)
            {
                var change = NetworkDictionaryEvent<TKey, TValue>.ReadChange(reader);
                var (key, value) = (change.Key, change.Value);
                switch (change.Type)
                {
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Add:
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Value:
                        // Add and Value are both applied as an upsert. TryGetValue leaves
                        // PreviousValue at default when the key was missing.
                        _entries.TryGetValue(key, out change.PreviousValue);
                        _entries[key] = value;
                        break;
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Remove:
                        // The writer put the removed value in Value, so it becomes the previous
                        // value the listeners see.
                        change.PreviousValue = value;
                        _entries.Remove(key);
                        break;
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Clear:
                        _entries.Clear();
                        break;
                }
                // Re-queued with its previous value filled in, and marked dirty so it is sent on.
                if (keepDirtyDelta)
                {
                    _changes.Add(change);
                    SetDirty(true);
                }
                OnDictionaryChanged?.Invoke(change);
            }
        }
    }
}
