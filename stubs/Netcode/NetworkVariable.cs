// Stand-in for Unity.Netcode.NetworkVariable<T> (Netcode for GameObjects): holds a value and raises OnValueChanged when it changes.
using System;

namespace Unity.Netcode
{
    [Serializable]
    public class NetworkVariable<T> : NetworkVariableBase
    {
        public delegate void OnValueChangedDelegate(T previousValue, T newValue);

        public OnValueChangedDelegate OnValueChanged;

        private protected T m_InternalValue;
        private protected T m_PreviousValue;

        public NetworkVariable(T value = default, NetworkVariableReadPermission readPerm = DefaultReadPerm, NetworkVariableWritePermission writePerm = DefaultWritePerm)
            : base(readPerm, writePerm)
        {
            m_InternalValue = value;
            // The previous value is copied at construction here, which already picks this type's
            // serializer; Netcode's constructor leaves the previous value at its default instead.
            NetworkVariableSerialization<T>.Duplicate(m_InternalValue, ref m_PreviousValue);
        }

        public virtual T Value
        {
            get => m_InternalValue;
            set
            {
                if (NetworkVariableSerialization<T>.AreEqual(ref m_InternalValue, ref value))
                    return;
                CheckWrite();
                Set(value);
            }
        }

        private protected void Set(T value)
        {
            var previous = m_InternalValue;
            m_InternalValue = value;
            NetworkVariableSerialization<T>.Duplicate(m_InternalValue, ref m_PreviousValue);
            SetDirty(true);
            OnValueChanged?.Invoke(previous, m_InternalValue);
        }

        /// <summary>For values changed in place (lists, classes): reports a change if the value differs from the last one seen.</summary>
        public bool CheckDirtyState(bool forceCheck = false)
        {
            if (!forceCheck && IsDirty())
                return true;
            if (NetworkVariableSerialization<T>.AreEqual(ref m_PreviousValue, ref m_InternalValue))
                return false;
            var previous = m_PreviousValue;
            m_PreviousValue = default;
            NetworkVariableSerialization<T>.Duplicate(m_InternalValue, ref m_PreviousValue);
            SetDirty(true);
            OnValueChanged?.Invoke(previous, m_InternalValue);
            return true;
        }

        public override void WriteDelta(FastBufferWriter writer) => WriteField(writer);

        public override void WriteField(FastBufferWriter writer) => NetworkVariableSerialization<T>.Write(writer, ref m_InternalValue);

        public override void ReadField(FastBufferReader reader)
        {
            NetworkVariableSerialization<T>.Read(reader, ref m_InternalValue);
            NetworkVariableSerialization<T>.Duplicate(m_InternalValue, ref m_PreviousValue);
        }

        /// <summary>The value a peer sent (read into a new value, so the change callback gets the old one as it was).</summary>
        public override void ReadDelta(FastBufferReader reader, bool keepDirtyDelta)
        {
            var previous = m_InternalValue;
            var value = default(T);
            NetworkVariableSerialization<T>.Read(reader, ref value);
            m_InternalValue = value;
            NetworkVariableSerialization<T>.Duplicate(m_InternalValue, ref m_PreviousValue);
            if (keepDirtyDelta)
                SetDirty(true);
            OnValueChanged?.Invoke(previous, m_InternalValue);
        }

        public override void Dispose()
        {
            // Only the current value is disposed here; Netcode also disposes the stored previous
            // value and resets it to default.
            if (m_InternalValue is IDisposable disposable)
                disposable.Dispose();
            m_InternalValue = default;
            base.Dispose();
        }
    }
}
