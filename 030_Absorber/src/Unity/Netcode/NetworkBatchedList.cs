using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    /// <summary>
    /// Networked list of keyed entries whose changes are sent in batches: entries keep their
    /// insertion order and are reached by key or by position. Every change is reported through
    /// OnListChanged.
    /// </summary>
    public class NetworkBatchedList<TKey, TValue> : IDisposable
    {
        public delegate void OnListChangedDelegate(NetworkDictionaryEvent<TKey, TValue> changeEvent);

        public event OnListChangedDelegate OnListChanged;

        private readonly List<TKey> _keys = new();
        private readonly List<TValue> _values = new();

        public NetworkVariableReadPermission ReadPerm { get; }
        public NetworkVariableWritePermission WritePerm { get; }

        public NetworkBatchedList(IEnumerable<KeyValuePair<TKey, TValue>> values = null,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            ReadPerm = readPerm;
            WritePerm = writePerm;
            if (values == null)
                return;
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
            int index = IndexOf(key);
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
            int index = IndexOf(key);
            if (index < 0)
                return false;

            var previous = _values[index];
            _keys.RemoveAt(index);
            _values.RemoveAt(index);
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Remove, key, previous, previous);
            return true;
        }

        public void Clear()
        {
            if (_keys.Count == 0)
                return;
            _keys.Clear();
            _values.Clear();
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Clear, default, default, default);
        }

        public void Dispose()
        {
            _keys.Clear();
            _values.Clear();
            OnListChanged = null;
        }

        private void SetAt(int index, TValue value)
        {
            var previous = _values[index];
            if (EqualityComparer<TValue>.Default.Equals(previous, value))
                return;
            _values[index] = value;
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Value, _keys[index], value, previous);
        }

        private void Raise(NetworkDictionaryEvent<TKey, TValue>.EventType type, TKey key, TValue value, TValue previous)
        {
            OnListChanged?.Invoke(new NetworkDictionaryEvent<TKey, TValue>
            {
                Type = type,
                Key = key,
                Value = value,
                PreviousValue = previous
            });
        }
    }
}
