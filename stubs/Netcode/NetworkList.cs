// Stand-in for Unity.Netcode.NetworkList<T> (Netcode for GameObjects): a list that raises OnListChanged for each change; its
// changes since the last send are its delta, which a receiving peer replays (raising the same events there).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Netcode
{
    public class NetworkList<T> : NetworkVariableBase, IEnumerable<T> where T : unmanaged, IEquatable<T>
    {
        public delegate void OnListChangedDelegate(NetworkListEvent<T> changeEvent);

        public event OnListChangedDelegate OnListChanged;

        private readonly List<T> m_List = new List<T>();
        private readonly List<NetworkListEvent<T>> m_DirtyEvents = new List<NetworkListEvent<T>>();

        public NetworkList()
        {
        }

        public NetworkList(IEnumerable<T> values = default, NetworkVariableReadPermission readPerm = DefaultReadPerm, NetworkVariableWritePermission writePerm = DefaultWritePerm)
            : base(readPerm, writePerm)
        {
            if (values != null)
                m_List.AddRange(values);
        }

        public int Count => m_List.Count;

        public int LastModifiedTick => NetworkTickSystem.NoTick;

        public T this[int index]
        {
            get => m_List[index];
            set
            {
                CheckWrite();
                var previous = m_List[index];
                m_List[index] = value;
                Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Value, Index = index, Value = value, PreviousValue = previous });
            }
        }

        /// <summary>Sets the element at index; with forceUpdate the change is raised even when the value is equal.</summary>
        public void Set(int index, T value, bool forceUpdate = false)
        {
            CheckWrite();
            var previous = m_List[index];
            if (!forceUpdate && EqualityComparer<T>.Default.Equals(previous, value))
                return;
            m_List[index] = value;
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Value, Index = index, Value = value, PreviousValue = previous });
        }

        public void Add(T item)
        {
            CheckWrite();
            m_List.Add(item);
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Add, Value = item, Index = m_List.Count - 1 });
        }

        public void Insert(int index, T item)
        {
            CheckWrite();
            m_List.Insert(index, item);
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Insert, Index = index, Value = item });
        }

        public bool Remove(T item)
        {
            CheckWrite();
            var index = m_List.IndexOf(item);
            if (index < 0)
                return false;
            m_List.RemoveAt(index);
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Remove, Value = item, Index = index });
            return true;
        }

        public void RemoveAt(int index)
        {
            CheckWrite();
            var value = m_List[index];
            m_List.RemoveAt(index);
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.RemoveAt, Index = index, Value = value });
        }

        public void Clear()
        {
            CheckWrite();
            m_List.Clear();
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Clear });
        }

        public bool Contains(T item) => m_List.Contains(item);

        public int IndexOf(T item) => m_List.IndexOf(item);

        /// <summary>The list was changed in place: the whole list goes out as its delta.</summary>
        public void SetDirty()
        {
            m_DirtyEvents.Add(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Full });
            SetDirty(true);
        }

        private void Raise(NetworkListEvent<T> listEvent)
        {
            m_DirtyEvents.Add(listEvent);
            SetDirty(true);
            OnListChanged?.Invoke(listEvent);
        }

        public override void ResetDirty()
        {
            m_DirtyEvents.Clear();
            base.ResetDirty();
        }

        public IEnumerator<T> GetEnumerator() => m_List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        /// <summary>int count, then each element.</summary>
        public override void WriteField(FastBufferWriter writer)
        {
            writer.WriteRaw(m_List.Count);
            for (var i = 0; i < m_List.Count; i++)
            {
                var item = m_List[i];
                NetworkVariableSerialization<T>.Write(writer, ref item);
            }
        }

        /// <summary>int count of changes, then each: type, index, value (Full: the whole list).</summary>
        public override void WriteDelta(FastBufferWriter writer)
        {
            var changes = m_DirtyEvents.Exists(e => e.Type == NetworkListEvent<T>.EventType.Full)
                ? new List<NetworkListEvent<T>> { new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Full } }
                : m_DirtyEvents;
            writer.WriteRaw(changes.Count);
            foreach (var change in changes)
            {
                writer.WriteRaw(change.Type);
                writer.WriteRaw(change.Index);
                if (change.Type == NetworkListEvent<T>.EventType.Full)
                {
                    WriteField(writer);
                    continue;
                }
                var value = change.Value;
                NetworkVariableSerialization<T>.Write(writer, ref value);
            }
        }

        public override void ReadField(FastBufferReader reader)
        {
            m_List.Clear();
            var count = reader.ReadRaw<int>();
            for (var i = 0; i < count; i++)
            {
                T item = default;
                NetworkVariableSerialization<T>.Read(reader, ref item);
                m_List.Add(item);
            }
        }

        /// <summary>Replays the sender's changes; the server keeps them as its own changes, to pass on to its other clients.</summary>
        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            var count = reader.ReadRaw<int>();
            for (var i = 0; i < count; i++)
            {
                var change = new NetworkListEvent<T> { Type = reader.ReadRaw<NetworkListEvent<T>.EventType>(), Index = reader.ReadRaw<int>() };
                if (change.Type == NetworkListEvent<T>.EventType.Full)
                    ReadField(reader);
                else
                    NetworkVariableSerialization<T>.Read(reader, ref change.Value);
                switch (change.Type)
                {
                    case NetworkListEvent<T>.EventType.Add:
                        m_List.Add(change.Value);
                        break;
                    case NetworkListEvent<T>.EventType.Insert:
                        m_List.Insert(change.Index, change.Value);
                        break;
                    case NetworkListEvent<T>.EventType.Remove:
                    case NetworkListEvent<T>.EventType.RemoveAt:
                        // Remove is replayed here by the sender's index, just as RemoveAt is.
                        // Netcode replays a Remove by finding the item's value in the receiver's
                        // list.
                        m_List.RemoveAt(change.Index);
                        break;
                    case NetworkListEvent<T>.EventType.Value:
                        change.PreviousValue = m_List[change.Index];
                        m_List[change.Index] = change.Value;
                        break;
                    case NetworkListEvent<T>.EventType.Clear:
                        m_List.Clear();
                        break;
                }
                if (keepDirtyDelta)
                    m_DirtyEvents.Add(change);
                OnListChanged?.Invoke(change);
            }
            if (keepDirtyDelta && count > 0)
                SetDirty(true);
        }

        public override void Dispose()
        {
            m_List.Clear();
            base.Dispose();
        }
    }
}
