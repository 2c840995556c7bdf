using System;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.ObjectInteractionService
{
    /// <summary>
    /// Both sub-services stay off unless their flag is ticked and a configuration with an
    /// implementation is assigned, so a new asset registers neither.
    /// </summary>
    [CreateAssetMenu(fileName = "CalriNiaObjectInteractionServiceConfiguration",
                     menuName = "CalriNia/Services/Object Interaction Service/Object Interaction Service Configuration",
                     order = 14)]
    /// <summary>
    /// CalriNia Object Interaction Service Configuration that extends <see cref="BaseCalriNiaObjectInteractionServiceConfiguration" />.
    /// According to CalriNia SDK concept, this profile is a <see cref="ScriptableObject" />
    /// that contains specific configuration data for the object interaction service.
    /// </summary>
    public class CalriNiaObjectInteractionServiceConfiguration : BaseCalriNiaObjectInteractionServiceConfiguration
    {
        #region Shown in Inspector

        #region Selection Service

        /// <summary>
        /// Ticking this alone is not enough; see IsSelectionServiceEnabled for the full rule.
        /// </summary>
        [Tooltip("Enable the Selection Service used by the Object Interaction Service.")]
        [SerializeField]
        [Header("Enable Selection Service")]
        private bool _enableSelectionService = false;

        [Tooltip("Configuration of the Selection Service used by the Object Interaction Service.")]
        [SerializeField]
        private BaseCalriNiaSelectionServiceConfiguration _selectionServiceConfiguration;

        #endregion

        #region Manipulation Service

        [Tooltip("Enable the Manipulation Service used by the Object Interaction Service.")]
        [SerializeField]
        [Header("Enable Manipulation Service")]
        private bool _enableManipulationService = false;

        [Tooltip("Configuration of the Manipulation Service used by the Object Interaction Service.")]
        [SerializeField]
        private BaseCalriNiaManipulationServiceConfiguration _manipulationServiceConfiguration;

        #endregion

        #endregion

        #region Public Properties

        #region Selection Service

        /// <summary>
        /// Getter/Setter of the variable <see cref="_enableSelectionService"/> returning true if the Selection Service is configured and enabled if not returns false.
        /// </summary>
        public bool IsSelectionServiceEnabled
        {
            // True only when all three hold: a configuration is assigned, it names an
            // implementation, and the flag is ticked. The null check comes first so the
            // implementation is never read from a missing configuration.
            get => _selectionServiceConfiguration != null &&
                   _selectionServiceConfiguration.SelectionServiceImplementation != null && _enableSelectionService;
            // Writes only the flag, so the getter can still return false if the configuration or
            // its implementation is missing.
            private set => _enableSelectionService = value;
        }

        /// <summary>
        /// Getter/Setter of the variable <see cref="_selectionServiceConfiguration"/> representing the Selection Service Configuration (<see cref="BaseCalriNiaSelectionServiceConfiguration"/>) 
        /// used by the Object Interaction Service.
        /// </summary>
        public BaseCalriNiaSelectionServiceConfiguration SelectionServiceConfiguration
        {
            get => _selectionServiceConfiguration;
            private set => _selectionServiceConfiguration = value;
        }

        #endregion
        #region Manipulation Service

        /// <summary>
        /// Getter/Setter of the variable <see cref="_enableManipulationService"/> returning true if the Manipulation Service is configured and enabled if not returns false.
        /// </summary>
        public bool IsManipulationServiceEnabled
        {
            // This follows the same three-part rule as the selection getter. A ticked flag with no
            // configuration or implementation reads false, and the manipulation service is not
            // registered.
            get => _manipulationServiceConfiguration != null &&
                   _manipulationServiceConfiguration.ManipulationServiceImplementation != null &&
                   _enableManipulationService;
            private set => _enableManipulationService = value;
        }

        /// <summary>
        /// Getter/Setter of the variable <see cref="_manipulationServiceConfiguration"/> representing the Manipulation Service Configuration (<see cref="BaseCalriNiaManipulationServiceConfiguration"/>) 
        /// used by the Object Interaction Service.
        /// </summary>
        public BaseCalriNiaManipulationServiceConfiguration ManipulationServiceConfiguration
        {
            get => _manipulationServiceConfiguration;
            private set => _manipulationServiceConfiguration = value;
        }

        #endregion

        #endregion
    }
}
