using System;
using System.Collections.Generic;

namespace Unity.Netcode
{
    /// <summary>
    /// Networked key/value map: the writer adds, replaces and removes entries, and every change is
    /// reported through OnDictionaryChanged. Owners release it with Dispose when they despawn.
    /// </summary>
    public class NetworkDictionary<TKey, TValue> : IDisposable
    {
        public delegate void OnDictionaryChangedDelegate(NetworkDictionaryEvent<TKey, TValue> changeEvent);

        public event OnDictionaryChangedDelegate OnDictionaryChanged;

        private readonly Dictionary<TKey, TValue> _entries = new();

        public NetworkVariableReadPermission ReadPerm { get; }
        public NetworkVariableWritePermission WritePerm { get; }

        public NetworkDictionary(IEnumerable<KeyValuePair<TKey, TValue>> values = null,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            ReadPerm = readPerm;
            WritePerm = writePerm;
            if (values == null)
                return;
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
                if (_entries.TryGetValue(key, out var previous))
                {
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
            _entries.Add(key, value);
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Add, key, value, default);
        }

        public bool Remove(TKey key)
        {
            if (!_entries.Remove(key, out var previous))
                return false;
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Remove, key, previous, previous);
            return true;
        }

        public void Clear()
        {
            if (_entries.Count == 0)
                return;
            _entries.Clear();
            Raise(NetworkDictionaryEvent<TKey, TValue>.EventType.Clear, default, default, default);
        }

        public bool ContainsKey(TKey key) => _entries.ContainsKey(key);

        public bool TryGetValue(TKey key, out TValue value) => _entries.TryGetValue(key, out value);

        public void Dispose()
        {
            _entries.Clear();
            OnDictionaryChanged = null;
        }

        private void Raise(NetworkDictionaryEvent<TKey, TValue>.EventType type, TKey key, TValue value, TValue previous)
        {
            OnDictionaryChanged?.Invoke(new NetworkDictionaryEvent<TKey, TValue>
            {
                Type = type,
                Key = key,
                Value = value,
                PreviousValue = previous
            });
        }
    }
}
