/*
 * One setting: its key, an object-typed value with its declared Type, and flags for whether it is
 * exposed and whether it goes into the save file.
 */
using System;


namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface ISettingsItem
    {
        #region properties

        bool IsExposed { get; }
        bool IsIncludedInSaveFile { get; }
        string Key { get; }
        object Value { get; set; }
        Type ValueType { get; }
        SettingsValueTypes SettingValueTypes { get; }

        #endregion
    }
}
