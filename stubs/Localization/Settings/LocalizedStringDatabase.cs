// Stand-in for Unity's UnityEngine.Localization.Settings.LocalizedStringDatabase (Unity Localization): finds string tables and entries for a locale and formats the strings; the host registers the tables.
using System;
using System.Collections.Generic;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization.Settings
{
    public class LocalizedStringDatabase
    {
        public struct TableEntryResult
        {
            public StringTable Table { get; }
            public StringTableEntry Entry { get; }

            internal TableEntryResult(StringTable table, StringTableEntry entry)
            {
                Table = table;
                Entry = entry;
            }
        }

        private readonly List<StringTable> m_Tables = new List<StringTable>();

        public TableReference DefaultTable { get; set; }

        /// <summary>
        /// Makes a string table available to lookups (Unity loads tables through Addressables; the
        /// stand-in's host loads them and registers them here). A table replaces an earlier one of the
        /// same collection and locale.
        /// </summary>
        public void RegisterTable(StringTable table)
        {
            if (table == null)
                return;
            m_Tables.RemoveAll(t => t.LocaleIdentifier.Equals(table.LocaleIdentifier) && SameCollection(t, table));
            m_Tables.Add(table);
        }

        public void ClearTables() => m_Tables.Clear();

        private static bool SameCollection(StringTable a, StringTable b)
        {
            SharedTableData sa = a.SharedData, sb = b.SharedData;
            if (sa == null || sb == null)
                return false;
            if (sa == sb)
                return true;
            if (sa.TableCollectionNameGuid != Guid.Empty && sa.TableCollectionNameGuid == sb.TableCollectionNameGuid)
                return true;
            return !string.IsNullOrEmpty(sa.TableCollectionName) && sa.TableCollectionName == sb.TableCollectionName;
        }

        private static bool Matches(StringTable table, TableReference reference)
        {
            SharedTableData shared = table.SharedData;
            if (shared == null)
                return false;
            switch (reference.ReferenceType)
            {
                case TableReference.Type.Guid: return shared.TableCollectionNameGuid == reference.TableCollectionNameGuid;
                case TableReference.Type.Name: return shared.TableCollectionName == reference.TableCollectionName;
                default: return false;
            }
        }

        private TableReference Resolve(TableReference reference) =>
            reference.ReferenceType == TableReference.Type.Empty ? DefaultTable : reference;

        public StringTable GetTable(TableReference tableReference, Locale locale = null)
        {
            tableReference = Resolve(tableReference);
            locale ??= LocalizationSettings.SelectedLocale;
            if (locale == null)
                return null;
            return m_Tables.Find(t => t.LocaleIdentifier.Equals(locale.Identifier) && Matches(t, tableReference));
        }

        private SharedTableData FindSharedData(TableReference tableReference)
        {
            tableReference = Resolve(tableReference);
            return m_Tables.Find(t => Matches(t, tableReference))?.SharedData;
        }

        public TableEntryResult GetTableEntry(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null)
        {
            // Only the given or selected locale is searched. Unity's string database can also try
            // the locale's fallback locales when its fallback setting is on, which this stub's
            // lookup does not do.
            StringTable table = GetTable(tableReference, locale);
            StringTableEntry entry = table?.GetEntryFromReference(tableEntryReference);
            if (entry == null && table != null)
            {
                // The shared data knows the key even when this locale has no value for it.
                SharedTableData.SharedTableEntry shared = table.SharedData?.GetEntryFromReference(tableEntryReference);
                if (shared != null)
                    entry = new StringTableEntry(table, shared, null);
            }
            return new TableEntryResult(table, entry);
        }

        public string GetLocalizedString(TableEntryReference tableEntryReference, Locale locale = null)
            => GetLocalizedString(default, tableEntryReference, null, locale, null);

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, Locale locale = null)
            => GetLocalizedString(tableReference, tableEntryReference, null, locale, null);

        public string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, IList<object> arguments, Locale locale = null)
            => GetLocalizedString(tableReference, tableEntryReference, arguments, locale, null);

        /// <summary>The entry's string in the locale, formatted; an entry with no table or no value gives its key.</summary>
        internal string GetLocalizedString(TableReference tableReference, TableEntryReference tableEntryReference, IList<object> arguments, Locale locale, IVariableGroup localVariables)
        {
            // As in GetTableEntry, no fallback locale is tried, so a key with no value in this
            // locale goes straight to the key-name result below.
            StringTable table = GetTable(tableReference, locale);
            StringTableEntry entry = table?.GetEntryFromReference(tableEntryReference);
            if (entry?.Value != null)
                return table.FormatEntry(entry, arguments, localVariables);
            return tableEntryReference.ResolveKeyName(FindSharedData(tableReference)) ?? string.Empty;
        }
    }
}
