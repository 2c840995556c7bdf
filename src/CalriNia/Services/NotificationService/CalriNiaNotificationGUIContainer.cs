/*
 * Holds one serialized notification GUI setup, a profile asset plus a controller type chosen in
 * the inspector, and copies both into the base container.
 */
using System;

using UnityEngine;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.Services.NotificationService
{
    [Serializable]
    public class CalriNiaNotificationGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// These fields share names with inherited members, so base. is used below to reach the
        /// inherited ones.
        /// </summary>
        [SerializeField]
        private CalriNiaNotificationGUIProfile _GUIProfile;

        /// <summary>
        /// The inspector offers only types that implement ICalriNiaNotificationGUIController.
        /// </summary>
        [Implements(typeof(ICalriNiaNotificationGUIController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController;

        /// <summary>
        /// Base-class code that reads its own _GUIController or _GUIProfile sees these values only
        /// after this call has run.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
