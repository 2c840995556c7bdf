/*
 * Serializable container that stores the controller type and the profile, with the controller type
 * restricted to IImportProgressGUIController implementations. PassParametersToParentClassContainer
 * copies both into the base-class fields that these fields hide.
 */
using System;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.Import.CADImport.Progress
{
    [Serializable]
    public class ImportProgressGUIContainer : VeldeLin.Core.GUI.BaseCalnoDexGUIContainer
    {
        [Implements(typeof(IImportProgressGUIController), TypeGrouping.ByNamespaceFlat)]
        public SystemType _GUIController;

        public ImportProgressGUIProfile _GUIProfile;

        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
