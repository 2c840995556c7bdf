// Stand-in for Unity's UnityEngine.Localization.Tables.SharedTableData (Unity Localization): the keys and ids shared by the tables of one collection (all locales).
using System;
using System.Collections.Generic;

namespace UnityEngine.Localization.Tables
{
    public class SharedTableData : ScriptableObject
    {
        [Serializable]
        public class SharedTableEntry
        {
            public long Id { get; internal set; }
            public string Key { get; internal set; }
        }

        private readonly List<SharedTableEntry> m_Entries = new List<SharedTableEntry>();
        /// <summary>
        /// Ids are handed out in rising order from 1, always one past the highest id added so far.
        /// Unity's shared data instead takes new ids from its key generator, which by default is a
        /// distributed unique-id generator.
        /// </summary>
        private long m_NextId = 1;

        public string TableCollectionName { get; set; }

        public Guid TableCollectionNameGuid { get; set; }

        public List<SharedTableEntry> Entries => m_Entries;

        public SharedTableEntry GetEntry(long id) => m_Entries.Find(e => e.Id == id);

        public SharedTableEntry GetEntry(string key) => m_Entries.Find(e => e.Key == key);

        public SharedTableEntry GetEntryFromReference(TableEntryReference tableEntryReference)
        {
            if (tableEntryReference.ReferenceType == TableEntryReference.Type.Name)
                return GetEntry(tableEntryReference.Key);
            if (tableEntryReference.ReferenceType == TableEntryReference.Type.Id)
                return GetEntry(tableEntryReference.KeyId);
            return null;
        }

        public string GetKey(long id) => GetEntry(id)?.Key;

        public long GetId(string key) => GetEntry(key)?.Id ?? 0;

        public bool Contains(long id) => GetEntry(id) != null;

        public bool Contains(string key) => GetEntry(key) != null;

        public SharedTableEntry AddKey(string key, long id)
        {
            if (Contains(id) || (key != null && Contains(key)))
                return null;
            var entry = new SharedTableEntry { Id = id, Key = key };
            m_Entries.Add(entry);
            if (id >= m_NextId)
                m_NextId = id + 1;
            return entry;
        }

        public SharedTableEntry AddKey(string key = null)
        {
            SharedTableEntry existing = key != null ? GetEntry(key) : null;
            return existing ?? AddKey(key ?? "Key " + m_NextId, m_NextId);
        }
    }
}
