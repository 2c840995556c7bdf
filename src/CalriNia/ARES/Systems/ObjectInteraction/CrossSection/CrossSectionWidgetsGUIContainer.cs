/*
 * Inspector container that copies the selected controller type and profile into the base
 * container's fields when PassParametersToParentClassContainer runs.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    [System.Serializable]
    public class CrossSectionWidgetsGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// The inspector picker offers only types implementing
        /// ICalriNiaCrossSectionWidgetsGUIController.
        /// </summary>
        [ImplementsAttribute(typeof(ICalriNiaCrossSectionWidgetsGUIController),
            TypeGrouping.None)] [SerializeField]
        private SystemType _GUIController;

        [SerializeField] private CrossSectionWidgetsGUIProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
