/*
 * A top-level settings container that pairs its configuration with one ICategorySettingsContainer
 * per string key.
 */
using System.Collections.Generic;

namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface IMasterSettingsContainer : ISettingsContainer
    {
        IMasterSettingsContainerConfiguration MasterSettingsContainerConfiguration { get; }
        Dictionary<string, ICategorySettingsContainer> SubSettingsContainers { get; }
    }
}
