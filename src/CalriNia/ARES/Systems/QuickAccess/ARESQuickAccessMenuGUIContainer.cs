/*
 * Holds the Inspector-set controller type and profile for the quick access menu.
 * PassParametersToParentClassContainer copies them into the base container's fields, so the base
 * class reads the values set here.
 */
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.QuickAccess
{
    [Serializable]
    public class ARESQuickAccessMenuGUIContainer : BaseCalnoDexGUIContainer
    {
        #region serialized fields
        /// <summary>
        /// MRTK's Implements attribute limits the type picker to types implementing
        /// IQuickAccessMenuController.
        /// </summary>
        [Implements(typeof(IQuickAccessMenuController), TypeGrouping.None)]
        [SerializeField] private SystemType _GUIController;
        [SerializeField] private ARESQuickAccessMenuGUIProfile _GUIProfile;

        #endregion
        #region public Methods

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }

        #endregion
    }
}
