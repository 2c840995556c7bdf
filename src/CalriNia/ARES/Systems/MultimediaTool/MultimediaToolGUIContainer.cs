/*
 * Serialized inspector container that picks the multimedia tool's GUI controller type and profile.
 * PassParametersToParentClassContainer copies both into the base container's fields.
 */
using CalriNia.VeldeLin.Core.GUI;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    [Serializable]
    public class MultimediaToolGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// The inspector only offers types that implement ICalriNiaMultimediaToolGUIController.
        /// </summary>
        [SerializeField]
        [Implements(typeof(ICalriNiaMultimediaToolGUIController),TypeGrouping.None)]
        private SystemType _GUIController;
        
        /// <summary>
        /// Keeps profiles that were saved under the old field name.
        /// </summary>
        [FormerlySerializedAs("_GUIProfile")]  
        [SerializeField] private MultimediaToolGUIProfile toolGUIProfile;
        
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            _GUIProfile = toolGUIProfile;
        }
    }
}
