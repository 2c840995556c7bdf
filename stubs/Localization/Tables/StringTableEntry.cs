// Stand-in for Unity's UnityEngine.Localization.Tables.StringTableEntry (Unity Localization): one localized string of a string table.
namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        internal StringTableEntry(StringTable table, SharedTableData.SharedTableEntry sharedEntry, string value)
        {
            Table = table;
            SharedEntry = sharedEntry;
            Value = value;
        }

        public StringTable Table { get; }

        public SharedTableData.SharedTableEntry SharedEntry { get; }

        public long KeyId => SharedEntry.Id;

        public string Key => SharedEntry.Key;

        public string Value { get; set; }

        public string LocalizedValue => Value;

        /// <summary>Whether the value is formatted with Smart Format (named placeholders) rather than string.Format.</summary>
        public bool IsSmart { get; set; }

        public string GetLocalizedString(params object[] args) => Table.FormatEntry(this, args, null);

        public string GetLocalizedString(System.IFormatProvider formatProvider, System.Collections.Generic.IList<object> args)
            => Table.FormatEntry(this, args, null);
    }
}
