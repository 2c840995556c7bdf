/*
 * Keeps one category's ISettingsItem values keyed by string, with a dirty flag and typed access
 * that reports success as a bool.
 */
using System.Collections.Generic;
using UnityEngine.Scripting;


namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface ICategorySettingsContainer : ISettingsContainer
    {
        bool IsDirty { get; set; }
        Dictionary<string, ISettingsItem> SettingsRaw { get; }

        List<string> GetSettingKeys();
        /// <summary>
        /// [Preserve] keeps this method from being removed by Unity's managed code stripping.
        /// </summary>
        [Preserve]
        bool TryGetSettingsValue<T>(string key, out T value);
        bool TrySetSettingsValue<T>(string key, T value);
    }
}
