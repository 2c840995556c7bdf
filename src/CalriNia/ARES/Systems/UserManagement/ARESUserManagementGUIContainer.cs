using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.UserManagement
{
    /// <summary>
    /// A data container that is used to define the attributes of the user management GUI. Will be mainly read on runtime.
    /// </summary>
    [Serializable]
    public class ARESUserManagementGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// The picker offers only types that implement IUserManagementGUIController.
        /// </summary>
        [Implements(typeof(IUserManagementGUIController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController;

        public UserManagementGUIProfile _GUIProfile;

        /// <summary>
        /// These fields hide the same-named base fields, so the values must be copied into the base
        /// fields.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
