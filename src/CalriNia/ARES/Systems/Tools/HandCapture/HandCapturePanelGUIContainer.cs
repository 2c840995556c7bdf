/*
 * Serializable inspector settings for the hand-capture panel: a controller type and the panel
 * profile. PassParametersToParentClassContainer copies them into the base container's fields.
 */
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    [System.Serializable]
    public class HandCapturePanelGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// This MRTK attribute limits the inspector's type picker to classes that implement
        /// IGuiController.
        /// </summary>
        [ImplementsAttribute(typeof(IGuiController), TypeGrouping.None)]
        [SerializeField]
        private SystemType _GUIController;

        [SerializeField]
        private HandCapturePanelGUIProfile _GUIProfile;
        public HandCapturePanelGUIProfile GUIProfile => _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
