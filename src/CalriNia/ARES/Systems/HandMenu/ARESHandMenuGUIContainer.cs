/*
 * Holds the hand menu's serialized controller type, which must implement
 * IARESHandMenuGUIController, and its profile. PassParametersToParentClassContainer copies both
 * into the same-named base fields, which these fields hide.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.HandMenu
{
    [Serializable]
    public class ARESHandMenuGUIContainer : BaseCalnoDexGUIContainer
    {
        [SerializeField]
        [Implements(typeof(IARESHandMenuGUIController), TypeGrouping.None)]
        private SystemType _GUIController;

        [SerializeField]
        private HandMenubarGUIProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
