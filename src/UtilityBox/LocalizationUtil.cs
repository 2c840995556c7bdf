/*
 * Reads data from Unity's Localization package: the shared key behind a LocalizedString's table
 * entry, and the current text of a LocalizeStringEvent.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UtilityBox
{
    public static class LocalizationUtil
    {
        /// <summary>
        /// Returns null for a null LocalizedString or an unassigned table or entry reference. When
        /// the database finds the table but no entry, the key is read from the table's SharedData,
        /// which holds the keys shared across locales.
        /// </summary>
        public static string GetLocalizedStringEntryKey(LocalizedString localizedString)
        {
            if (localizedString.IsNull())
            {
                return default;
            }
            
            if (localizedString.TableReference.Equals(default(TableReference)) || localizedString.TableEntryReference.Equals(default(TableEntryReference)))
            {
                Debug.LogError(
                    $"The localizedString contains no valid table entry. Is it assigned in inspector?");
                return default;
            }

            var dbResult =
                LocalizationSettings.StringDatabase.GetTableEntry(localizedString.TableReference,
                    localizedString.TableEntryReference);
            
            if (dbResult.Entry == null)
            {
                return dbResult.Table != null
                    ? dbResult.Table.SharedData.GetEntryFromReference(localizedString.TableEntryReference)?.Key
                    : default;
            }

            //the localized entry key
            return dbResult.Entry.SharedEntry.Key;
        }

        public static string LocalizedString(this LocalizeStringEvent localizeStringEvent)
        {
            // The text is resolved for the currently selected locale.
            return  localizeStringEvent.StringReference.GetLocalizedString();
        }
    }
}
