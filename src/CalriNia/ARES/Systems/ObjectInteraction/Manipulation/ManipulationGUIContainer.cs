/*
 * Holds the GUI controller type and profile serialized in the inspector for the manipulation GUI,
 * and copies both into the base container's fields when PassParametersToParentClassContainer runs.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// GUIContainer for <see cref="ManipulationGUIController"></see>
    /// </summary>
    [System.Serializable]
    public class ManipulationGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// Implements limits the inspector choices to types that implement
        /// ICalriNiaManipulationGUIController.
        /// </summary>
        [Tooltip("Implementation of ICalriNiaManipulationGUIController to be used for this GUIContainer")]
        [Implements(typeof(ICalriNiaManipulationGUIController), TypeGrouping.None)]
        [SerializeField]
        private SystemType _GUIController;

        /// <summary>
        /// Typed as ManipulationGUIProfile, so the inspector accepts only that profile type.
        /// </summary>
        [SerializeField] private ManipulationGUIProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            // Until this copy runs, the base fields do not hold the values serialized on this
            // subclass.
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
