/*
 * Configuration for a master settings container: a name, plus a method that returns the category
 * container configurations, each keyed by string.
 */
using System.Collections.Generic;


namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface IMasterSettingsContainerConfiguration
    {
        #region properties

        #region properties

        string Name { get; }

        #endregion

        #endregion

        #region functions

        Dictionary<string, ICategorySettingsContainerConfiguration> DetermineSettingsContainerConfigurations();

        #endregion
    }
}
