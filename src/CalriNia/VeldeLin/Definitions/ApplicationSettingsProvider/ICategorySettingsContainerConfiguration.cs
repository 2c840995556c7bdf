/*
 * Describes one settings category: its name and a method that builds that category's string-keyed
 * ISettingsItem dictionary.
 */
using System.Collections.Generic;


namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface ICategorySettingsContainerConfiguration
    {
        #region properties

        string Category { get; }

        #endregion

        #region functions

        Dictionary<string, ISettingsItem> DetermineSettings();

        #endregion
    }
}
