using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.Explosion
{
    /// <summary>
    /// Inspector entry for the explosion GUI. _GUIController can only be set to types that
    /// implement ICalriNiaExplosionGUIController.
    /// </summary>
    [Serializable]
    public class ExplosionGUIContainer : BaseCalnoDexGUIContainer
    {
        [ImplementsAttribute(typeof(ICalriNiaExplosionGUIController), TypeGrouping.None)]
        [SerializeField]
        private SystemType _GUIController;

        [SerializeField]
        private ExplosionGUIProfile _GUIProfile;

        /// <summary>
        /// Call this method to pass GUIController and GUIProfile to the parent container class because those are private
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
