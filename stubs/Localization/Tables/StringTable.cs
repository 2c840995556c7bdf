// Stand-in for Unity's UnityEngine.Localization.Tables.StringTable (Unity Localization): the strings of one collection in one locale; the host fills it with AddEntry.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Localization.SmartFormat;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

namespace UnityEngine.Localization.Tables
{
    public class StringTable : ScriptableObject
    {
        private readonly Dictionary<long, StringTableEntry> m_Entries = new Dictionary<long, StringTableEntry>();

        public SharedTableData SharedData { get; set; }

        public LocaleIdentifier LocaleIdentifier { get; set; }

        public string TableCollectionName => SharedData?.TableCollectionName;

        public IEnumerable<StringTableEntry> Values => m_Entries.Values;

        public int Count => m_Entries.Count;

        public StringTableEntry AddEntry(string key, string localized)
        {
            SharedData ??= CreateInstance<SharedTableData>();
            SharedTableData.SharedTableEntry shared = SharedData.GetEntry(key) ?? SharedData.AddKey(key);
            return Put(shared, localized);
        }

        public StringTableEntry AddEntry(long keyId, string localized)
        {
            SharedData ??= CreateInstance<SharedTableData>();
            SharedTableData.SharedTableEntry shared = SharedData.GetEntry(keyId) ?? SharedData.AddKey("Key " + keyId, keyId);
            return Put(shared, localized);
        }

        private StringTableEntry Put(SharedTableData.SharedTableEntry shared, string localized)
        {
            // Any value containing '{' is marked smart, so it goes through Smart.Format. In Unity
            // an entry is smart only when it has been flagged as smart, and AddEntry does not set
            // that flag from the text.
            var entry = new StringTableEntry(this, shared, localized)
            {
                IsSmart = localized != null && localized.IndexOf('{') >= 0
            };
            m_Entries[shared.Id] = entry;
            return entry;
        }

        public StringTableEntry GetEntry(long keyId) => m_Entries.TryGetValue(keyId, out StringTableEntry e) ? e : null;

        public StringTableEntry GetEntry(string key)
        {
            long id = SharedData?.GetId(key) ?? 0;
            return id == 0 ? null : GetEntry(id);
        }

        public StringTableEntry GetEntryFromReference(TableEntryReference entryReference)
        {
            if (entryReference.ReferenceType == TableEntryReference.Type.Id)
                return GetEntry(entryReference.KeyId);
            if (entryReference.ReferenceType == TableEntryReference.Type.Name)
                return GetEntry(entryReference.Key);
            return null;
        }

        public bool RemoveEntry(long keyId) => m_Entries.Remove(keyId);

        internal string FormatEntry(StringTableEntry entry, IList<object> args, IVariableGroup localVariables)
        {
            if (entry?.Value == null)
                return null;
            CultureInfo culture = LocaleIdentifier.CultureInfo ?? CultureInfo.InvariantCulture;
            if (entry.IsSmart)
                return Smart.Format(culture, entry.Value, args, localVariables);
            if (args != null && args.Count > 0)
            {
                try
                {
                    var array = new object[args.Count];
                    args.CopyTo(array, 0);
                    return string.Format(culture, entry.Value, array);
                }
                catch (FormatException)
                {
                    return entry.Value;
                }
            }
            return entry.Value;
        }
    }
}
