/*
 * Serializable inspector entry that picks a controller type implementing ILicenseMenuGUIController
 * and a LicenseMenuGUIProfile for the license menu.
 */
using CalriNia.VeldeLin.Core.GUI;
using System;

using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    [Serializable]
    public class LicenseMenuGUIContainer : BaseCalnoDexGUIContainer
    {
        [ImplementsAttribute(typeof(ILicenseMenuGUIController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController;
        public LicenseMenuGUIProfile _GUIProfile;

        /// <summary>
        /// Copies these typed fields into the same-named base fields they hide.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
