// Stand-in for Unity's UnityEngine.Localization.Tables.TableEntryReference (Unity Localization): names a table entry by key or by id.
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableEntryReference : IEquatable<TableEntryReference>
    {
        public enum Type
        {
            Empty,
            Name,
            Id
        }

        private long m_KeyId;
        private string m_Key;
        private Type m_ReferenceType;

        public Type ReferenceType => m_ReferenceType;

        public long KeyId
        {
            get
            {
                if (m_ReferenceType != Type.Id)
                    throw new Exception("Trying to get an id when the reference is " + m_ReferenceType);
                return m_KeyId;
            }
        }

        public string Key
        {
            get
            {
                if (m_ReferenceType != Type.Name)
                    throw new Exception("Trying to get a key when the reference is " + m_ReferenceType);
                return m_Key;
            }
        }

        public static implicit operator TableEntryReference(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return default;
            return new TableEntryReference { m_Key = key, m_ReferenceType = Type.Name };
        }

        public static implicit operator TableEntryReference(long keyId)
        {
            if (keyId == 0)
                return default;
            return new TableEntryReference { m_KeyId = keyId, m_ReferenceType = Type.Id };
        }

        public static implicit operator string(TableEntryReference tableEntryReference) => tableEntryReference.m_Key;

        public static implicit operator long(TableEntryReference tableEntryReference) => tableEntryReference.m_KeyId;

        /// <summary>The key, resolving an id through the shared data when one is given.</summary>
        public string ResolveKeyName(SharedTableData sharedData)
        {
            if (m_ReferenceType == Type.Name) return m_Key;
            if (m_ReferenceType == Type.Id) return sharedData?.GetKey(m_KeyId) ?? "Key Id " + m_KeyId;
            return null;
        }

        public bool Equals(TableEntryReference other)
        {
            if (m_ReferenceType != other.m_ReferenceType)
                return false;
            if (m_ReferenceType == Type.Name)
                return m_Key == other.m_Key;
            if (m_ReferenceType == Type.Id)
                return m_KeyId == other.m_KeyId;
            return true;
        }

        public override bool Equals(object obj) => obj is TableEntryReference other && Equals(other);

        public override int GetHashCode()
        {
            if (m_ReferenceType == Type.Name) return m_Key.GetHashCode();
            if (m_ReferenceType == Type.Id) return m_KeyId.GetHashCode();
            return 0;
        }

        public override string ToString()
        {
            if (m_ReferenceType == Type.Name) return "TableEntryReference(" + m_Key + ")";
            if (m_ReferenceType == Type.Id) return "TableEntryReference(" + m_KeyId + ")";
            return "TableEntryReference(Empty)";
        }
    }
}
