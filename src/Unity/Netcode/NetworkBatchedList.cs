/*
 * Networked list of key/value entries that keeps insertion order and is reached by key or by
 * position. Every local change goes through Raise, which records it in the pending batch, marks
 * the variable dirty and fires OnListChanged. WriteDelta sends the batch and ResetDirty clears it.
 * WriteField and ReadField carry the whole list instead. On the reading side, ReadDelta replays
 * each received change on the two parallel lists and fires the same event. With keepDirtyDelta
 * set, it also queues the change again so it can be passed on.
 */
using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    /// <summary>
    /// Networked list of keyed entries whose changes are sent in batches (all changes since the last
    /// send together): entries keep their insertion order and are reached by key or by position.
    /// Every change is reported through OnListChanged, here and on the peers that read it.
    /// </summary>
    public class NetworkBatchedList<TKey, TValue> : NetworkVariableBase
    {
        public delegate void OnListChangedDelegate(NetworkDictionaryEvent<TKey, TValue> changeEvent);

        public event OnListChangedDelegate OnListChanged;

        /// <summary>
        /// _keys and _values are parallel lists. Position i in one always matches position i in the
        /// other, so every change adds, removes or clears both together.
        /// </summary>
        private readonly List<TKey> _keys = new();
        private readonly List<TValue> _values = new();
        /// <summary>
        /// Holds the changes since the last ResetDirty, in the order they happened. WriteDelta
        /// sends exactly this list.
        /// </summary>
        private readonly List<NetworkDictionaryEvent<TKey, TValue>> _changes = new();

        public NetworkBatchedList(IEnumerable<KeyValuePair<TKey, TValue>> values = null,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
            : base(readPerm, writePerm)
        {
            if (values == null)
                return;
            // Initial entries go through Add, so they are recorded as changes and mark the
            // variable dirty. A key repeated in values keeps its first position and takes the last
            // value.
            foreach (var pair in values)
                Add(pair.Key, pair.Value);
        }

        public int Count => _keys.Count;

        public IReadOnlyList<TKey> Keys => _keys;

        public IReadOnlyList<TValue> Values => _values;

        /// <summary>
        /// Position of the key in the list, or -1.
        /// </summary>
        public int IndexOf(TKey key)
        {
            var comparer = EqualityComparer<TKey>.Default;
            // Linear scan with the default comparer, so Add, Remove and the key indexer each cost
            // O(n) in the entry count.
            for (int i = 0; i < _keys.Count; i++)
                if (comparer.Equals(_keys[i], key))
                    return i;
            return -1;
        }

        public bool Contains(TKey key) => IndexOf(key) >= 0;

        /// <summary>
        /// The value at a position; out of range throws.
        /// </summary>
        public TValue this[int index]
        {
            get => _values[index];
            set => SetAt(index, value);
        }

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException; writing adds or replaces it.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                int index = IndexOf(key);
                if (index < 0)
                    throw new KeyNotFoundException($"{key} is not in the list");
                return _values[index];
            }
            set
            {
                int index = IndexOf(key);
                // A missing key is appended at the end, not inserted at any particular position.
                if (index < 0)
                    Add(key, value);
                else
                    SetAt(index, value);
            }
        }

        /// <summary>
        /// Appends the entry; a key already in the list has its value replaced instead.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            CheckWrite();
            int index = IndexOf(key);
            // An existing key keeps its position. For example, Add("a",1), Add("b",2), Add("a",3)
            // leaves the order a, b with a = 3, and records the changes Add a, Add b, Value a.
            if (index >= 0)
            {
                SetAt(index, value);
                return;
            }

            _keys.Add(key);
            _values.Add(value);
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Add, key, value, default);
        }

        public bool Remove(TKey key)
        {
            CheckWrite();
            int index = IndexOf(key);
            if (index < 0)
                return false;

            var previous = _values[index];
            _keys.RemoveAt(index);
            _values.RemoveAt(index);
            // The removed value is passed as both Value and PreviousValue. WriteChanges sends only
            // Value, so this is how a peer learns what was removed.
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Remove, key, previous, previous);
            return true;
        }

        public void Clear()
        {
            CheckWrite();
            // Clearing an empty list records nothing and fires no event.
            if (_keys.Count == 0)
                return;
            _keys.Clear();
            _values.Clear();
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Clear, default, default, default);
        }

        public override void Dispose()
        {
            _keys.Clear();
            _values.Clear();
            _changes.Clear();
            // Drops every subscriber so that nothing outlives the variable through the event.
            OnListChanged = null;
            base.Dispose();
        }

        private void SetAt(int index, TValue value)
        {
            CheckWrite();
            var previous = _values[index];
            // Writing an equal value records no change, leaves the dirty flag alone and fires no
            // event.
            if (EqualityComparer<TValue>.Default.Equals(previous, value))
                return;
            _values[index] = value;
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Value, _keys[index], value, previous);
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
            // Recorded first, then marked dirty, then reported. Listeners therefore see the lists
            // already updated and the change already queued.
            _changes.Add(change);
            SetDirty(true);
            OnListChanged?.Invoke(change);
        }

        public override void ResetDirty()
        {
            // Cleared after a send, so the next delta holds only newer changes.
            _changes.Clear();
            base.ResetDirty();
        }

        /// <summary>
        /// Entry count, then each key and value in order.
        /// </summary>
        public override void WriteField(FastBufferWriter writer)
        {
            writer.WriteValueSafe(_keys.Count);
            for (int i = 0; i < _keys.Count; i++)
                NetworkDictionaryEvent<TKey, TValue>.WriteEntry(writer, _keys[i], _values[i]);
        }

        public override void ReadField(FastBufferReader reader)
        {
            // Replaces the whole contents without firing OnListChanged, unlike ReadDelta.
            _keys.Clear();
            _values.Clear();
            reader.ReadValueSafe(out int count);
            for (int i = 0; i < count; i++)
            {
                NetworkDictionaryEvent<TKey, TValue>.ReadEntry(reader, out var key, out var value);
                _keys.Add(key);
                _values.Add(value);
            }
        }

        /// <summary>
        /// The batch of changes since the last send: count, then each change's type, key and value.
        /// </summary>
        public override void WriteDelta(FastBufferWriter writer) => NetworkDictionaryEvent<TKey, TValue>.WriteChanges(writer, _changes);

        /// <summary>
        /// Replays a peer's batch with its events; the server keeps it to pass on to its other clients.
        /// </summary>
        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            reader.ReadValueSafe(out int count);
            for (int i = 0; i < count; i++)
            {
                var change = NetworkDictionaryEvent<TKey, TValue>.ReadChange(reader);
                var (key, value) = (change.Key, change.Value);
                // Looked up per change, so later changes in the same batch see positions already
                // shifted by earlier ones.
                int index = IndexOf(key);
                switch (change.Type)
                {
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Add when index < 0:
                        _keys.Add(key);
                        _values.Add(value);
                        break;
                    // The when guard covers both types. An Add for a key already present replaces
                    // its value in place, as the local Add does. A Value or Remove for a key not
                    // present matches no case and changes nothing, but is still reported and kept.
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Add or NetworkDictionaryEvent<TKey, TValue>.EventType.Value when index >= 0:
                        change.PreviousValue = _values[index];
                        _values[index] = value;
                        break;
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Remove when index >= 0:
                        change.PreviousValue = _values[index];
                        _keys.RemoveAt(index);
                        _values.RemoveAt(index);
                        break;
                    case NetworkDictionaryEvent<TKey, TValue>.EventType.Clear:
                        _keys.Clear();
                        _values.Clear();
                        break;
                }
                // The change is kept with PreviousValue filled in. WriteDelta passes it on, though
                // without that previous value.
                if (keepDirtyDelta)
                {
                    _changes.Add(change);
                    SetDirty(true);
                }
                OnListChanged?.Invoke(change);
            }
        }
    }
}
