using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;

namespace CalriNia.Services.ApplicationSettingsProvider
{
    /// <summary> Holds configuration data for the application settings provider </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Application Settings Provider/Application Settings Provider Configuration",
        fileName = "CalnoDexSettingsProviderConfiguration", order = 2)]
    public class CalnoDexSettingsProviderConfiguration : BaseVeldeLinSettingsProviderConfiguration
    {
        /// <summary> The top level settings container </summary>
        public IMasterSettingsContainerConfiguration SettingsContainerConfiguration => _settingsContainerConfiguration;
        /// <summary> The top level settings container for HandMenu </summary>
        public IMasterSettingsContainerConfiguration HandMenuSettingsContainerConfiguration => _handMenuSettingsContainerConfiguration;

        /// <summary>
        /// The fields use the concrete ScriptableObject type because Unity cannot serialize
        /// interface-typed fields. The properties above expose them as the interface.
        /// </summary>
        [SerializeField, Tooltip("Top level master settings container")]
        private MasterSettingsContainerConfiguration _settingsContainerConfiguration;

        [SerializeField, Tooltip("Top level master settings container for HandMenu")]
        private MasterSettingsContainerConfiguration _handMenuSettingsContainerConfiguration;
    }
}
