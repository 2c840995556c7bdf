/*
 * Defines a Unity asset holding the Input Service settings for the input handler provider, created
 * from the CalriNia/Services/Input Service menu.
 */
using UnityEngine;
using CalriNia.VeldeLin.Core.Services;

namespace CalriNia.Services.InputService {

    [CreateAssetMenu(fileName = "CalriNiaInputServiceConfiguration", menuName = "CalriNia/Services/Input Service/Input Service Configuration", order = 5)]
    public class CalriNiaInputServiceConfiguration : BaseCalriNiaInputServiceConfiguration {

        #region input handler provider section
        [SerializeField]
        [Header("Input Handler Provider")]
        [Tooltip("Configuration of the Input Handler Provider used by the Input Service.")]
        private BaseCalriNiaInputHandlerProviderConfiguration _inputHandlerProviderConfiguration;
        /// <summary>
        /// The private setter leaves the value editable only from the inspector or from inside this
        /// class.
        /// </summary>
        public BaseCalriNiaInputHandlerProviderConfiguration InputHandlerProviderConfiguration {
            get => _inputHandlerProviderConfiguration;
            private set { _inputHandlerProviderConfiguration = value; }
        }
        /// <summary>
        /// Defaults to true, so a new asset activates the provider at service initialization unless
        /// the box is unchecked.
        /// </summary>
        [SerializeField, Tooltip("Activate the Input Handler Provider when the Input Service is initialied.")]
        private bool _activateInputHandlerProviderOnServiceInitialization = true;
        public bool ActivateInputHandlerProviderOnServiceInitialization => _activateInputHandlerProviderOnServiceInitialization;
        #endregion
    }
}
