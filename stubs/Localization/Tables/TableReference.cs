// Stand-in for Unity's UnityEngine.Localization.Tables.TableReference (Unity Localization): names a string table by collection name or GUID.
using System;

namespace UnityEngine.Localization.Tables
{
    [Serializable]
    public struct TableReference : IEquatable<TableReference>
    {
        public enum Type
        {
            Empty,
            Guid,
            Name
        }

        private string m_TableCollectionName;
        private Guid m_TableCollectionNameGuid;
        private Type m_ReferenceType;

        public Type ReferenceType => m_ReferenceType;

        public Guid TableCollectionNameGuid
        {
            get
            {
                if (m_ReferenceType != Type.Guid)
                    throw new Exception("Trying to get a Guid when the reference is " + m_ReferenceType);
                return m_TableCollectionNameGuid;
            }
        }

        public string TableCollectionName
        {
            get
            {
                if (m_ReferenceType != Type.Name)
                    throw new Exception("Trying to get a name when the reference is " + m_ReferenceType);
                return m_TableCollectionName;
            }
        }

        public static implicit operator TableReference(string tableCollectionName)
        {
            if (string.IsNullOrWhiteSpace(tableCollectionName))
                return default;
            if (tableCollectionName.StartsWith("GUID:", StringComparison.OrdinalIgnoreCase) && Guid.TryParse(tableCollectionName.Substring(5), out Guid g))
                return g;
            return new TableReference { m_TableCollectionName = tableCollectionName, m_ReferenceType = Type.Name };
        }

        public static implicit operator TableReference(Guid tableCollectionNameGuid)
        {
            if (tableCollectionNameGuid == Guid.Empty)
                return default;
            return new TableReference { m_TableCollectionNameGuid = tableCollectionNameGuid, m_ReferenceType = Type.Guid };
        }

        public static implicit operator string(TableReference tableReference) => tableReference.m_TableCollectionName;

        public static implicit operator Guid(TableReference tableReference) => tableReference.m_TableCollectionNameGuid;

        public static string StringFromGuid(Guid guid) => "GUID:" + guid.ToString("N");

        public bool Equals(TableReference other)
        {
            if (m_ReferenceType != other.m_ReferenceType)
                return false;
            if (m_ReferenceType == Type.Guid)
                return m_TableCollectionNameGuid == other.m_TableCollectionNameGuid;
            if (m_ReferenceType == Type.Name)
                return m_TableCollectionName == other.m_TableCollectionName;
            return true;
        }

        public override bool Equals(object obj) => obj is TableReference other && Equals(other);

        public override int GetHashCode()
        {
            if (m_ReferenceType == Type.Guid) return m_TableCollectionNameGuid.GetHashCode();
            if (m_ReferenceType == Type.Name) return m_TableCollectionName.GetHashCode();
            return 0;
        }

        public override string ToString()
        {
            if (m_ReferenceType == Type.Guid) return "TableReference(" + m_TableCollectionNameGuid + ")";
            if (m_ReferenceType == Type.Name) return "TableReference(" + m_TableCollectionName + ")";
            return "TableReference(Empty)";
        }
    }
}
