/*
 * Holds the inspector-set lists of input handler configurations for three priorities: global,
 * modal and fallback. The input handler provider reads these lists when asked for the
 * configurations of one priority, and casts each entry to ICalriNiaInputHandlerConfiguration.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Services;
using UnityEngine;

namespace CalriNia.Services.InputService
{
    /// <summary>
    /// The configuration profile for the calrinia Input Handler Provider.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/Services/Input Service/Input Handler Provider Configuration", fileName = "CalriNiaInputHandlerProviderConfiguration", order = 16)]
    public class CalriNiaInputHandlerProviderConfiguration : BaseCalriNiaInputHandlerProviderConfiguration
    {
        #region inspector fields
        [Header("Configuration Parameters")]
        [Tooltip("Configure all input handlers that are supposed to receive GLOBAL input.")]
        [SerializeField]
        protected List<CalriNiaInputHandlerConfiguration> _globalInputHandlers;
        [Tooltip("Configure all input handlers that are supposed to receive MODAL input.")]
        [SerializeField]
        protected List<CalriNiaInputHandlerConfiguration> _modalInputHandlers;
        /// <summary>
        /// Fallback entries use their own configuration type, unlike the global and modal lists,
        /// which share one.
        /// </summary>
        [Tooltip("Configure all input handlers that are supposed to receive FALLBACK input.")]
        [SerializeField]
        protected List<CalriNiaFallbackInputHandlerConfiguration> _fallbackInputHandlers;
        #endregion

        #region public properties
        /// <summary>
        /// Each property returns the serialized list itself, not a copy, so changes made by callers
        /// alter the asset's data.
        /// </summary>
        public List<CalriNiaInputHandlerConfiguration> GlobalInputHandlers => _globalInputHandlers;
        public List<CalriNiaInputHandlerConfiguration> ModalInputHandlers => _modalInputHandlers;
        public List<CalriNiaFallbackInputHandlerConfiguration> FallbackInputHandlers => _fallbackInputHandlers;
        #endregion
    }
}
