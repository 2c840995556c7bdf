/*
 * Serializable inspector container holding the controller type, limited to
 * IFileBrowserGUIController implementations, and the profile; PassParametersToParentClassContainer
 * copies both into the base container's fields.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.FileBrowser
{
    [Serializable]
    public class FileBrowserGUIContainer : BaseCalnoDexGUIContainer
    {
        [Implements(typeof(IFileBrowserGUIController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController;

        public FileBrowserGUIProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
            
        }
    }
}
