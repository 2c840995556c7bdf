// Stand-in for Unity.Netcode.NetworkList<T> (Netcode for GameObjects): a list that raises OnListChanged for each change.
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

        public void SetDirty() => SetDirty(true);

        private void Raise(NetworkListEvent<T> listEvent)
        {
            SetDirty(true);
            OnListChanged?.Invoke(listEvent);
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

        public override void WriteDelta(FastBufferWriter writer) => WriteField(writer);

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

        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            ReadField(reader);
            Raise(new NetworkListEvent<T> { Type = NetworkListEvent<T>.EventType.Full });
        }

        public override void Dispose()
        {
            m_List.Clear();
            base.Dispose();
        }
    }
}
