// Stand-in for Unity.Netcode.BufferSerializer<T> (Netcode for GameObjects): serializers for UnityEngine math types.
using UnityEngine;

namespace Unity.Netcode
{
    public partial struct BufferSerializer<TReaderWriter>
    {
        public void SerializeValue(ref Vector2 value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Vector2[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        /// <summary>
        /// Netcode's SerializeValuePreChecked skips the bounds check and relies on an earlier
        /// PreCheck. Every PreChecked overload here forwards to SerializeValue instead, which uses
        /// the checked ReadValueSafe and WriteValueSafe calls, so it needs no PreCheck first.
        /// </summary>
        public void SerializeValuePreChecked(ref Vector2 value) => SerializeValue(ref value);

        public void SerializeValue(ref Vector3 value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Vector3[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Vector3 value) => SerializeValue(ref value);

        public void SerializeValue(ref Vector4 value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Vector4[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Vector4 value) => SerializeValue(ref value);

        public void SerializeValue(ref Quaternion value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Quaternion[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Quaternion value) => SerializeValue(ref value);

        public void SerializeValue(ref Color value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Color[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Color value) => SerializeValue(ref value);

        public void SerializeValue(ref Color32 value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Color32[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Color32 value) => SerializeValue(ref value);

        public void SerializeValue(ref Ray value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Ray[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Ray value) => SerializeValue(ref value);

        public void SerializeValue(ref Vector2Int value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Vector2Int[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Vector2Int value) => SerializeValue(ref value);

        public void SerializeValue(ref Vector3Int value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValue(ref Vector3Int[] value)
        {
            if (IsReader)
                m_Reader.ReadValueSafe(out value);
            else
                m_Writer.WriteValueSafe(value);
        }

        public void SerializeValuePreChecked(ref Vector3Int value) => SerializeValue(ref value);
    }
}
