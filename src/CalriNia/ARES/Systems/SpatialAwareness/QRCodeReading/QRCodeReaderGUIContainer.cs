using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    [Serializable]
    public class QRCodeReaderGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// Same name as the base field. The base field only receives this value when
        /// PassParametersToParentClassContainer copies it over.
        /// </summary>
        [SerializeField]
        [Implements(typeof(IQRCodeReaderGUIController), TypeGrouping.None)]
        private SystemType _GUIController;

        // GUI profile: Exposes all configurable parameters, e.g. prefabs, renderers, materials to the inspector
        [SerializeField] private QRCodeReaderGUIProfile _GUIProfile;

        /// <summary>
        /// Pass the parameters of this derived container class to the parent class in order to be accessible by the GUI controller's constructor
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            // Must run before the controller is constructed. Otherwise the base fields keep
            // whatever they held before and the profile does not reach the controller.
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    } // Class
} // Namespace
