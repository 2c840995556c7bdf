/*
 * Serializable configuration entry that pairs platform parameters with a GUI controller type and a
 * profile asset. A GUI mediator scans a list of these and takes the first one whose
 * GUIDeviceParameters supports the active platform. It then calls
 * PassParametersToParentClassContainer on that entry and builds the controller from GUIController
 * and GUIProfile.
 */
using System;
using System.Text;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using UnityEngine;

namespace CalriNia.VeldeLin.Core.GUI
{
    [Serializable]
    public class BaseCalnoDexGUIContainer : ICalnoDexGUIContainer
    {
        [SerializeField] protected string _containerName;
        public string ContainerName
        {
            get => _containerName;
            set => _containerName = value;
        }
        
        [SerializeField] protected GUIPlatformParameters _GUIDeviceParameters;
        public GUIPlatformParameters GUIDeviceParameters
        {
            get => _GUIDeviceParameters;
            set => _GUIDeviceParameters = value;
        }
        
        /// <summary>
        /// Unity's serializer skips this field and the profile below, so neither holds an
        /// inspector-set value after loading. The attribute ties the type choice to IGuiController.
        /// </summary>
        [NonSerialized] [Microsoft.MixedReality.Toolkit.Utilities.ImplementsAttribute(typeof(IGuiController), Microsoft.MixedReality.Toolkit.Utilities.TypeGrouping.None)]
        protected Microsoft.MixedReality.Toolkit.Utilities.SystemType _GUIController;
        public Microsoft.MixedReality.Toolkit.Utilities.SystemType GUIController
        {
            get => _GUIController;
            set => _GUIController = value;
        }
        
        [NonSerialized] protected BaseCalnoDexGUIProfile _GUIProfile;
        public BaseCalnoDexGUIProfile GUIProfile
        {
            get => _GUIProfile;
            set => _GUIProfile = value;
        }

        /// <summary>
        /// Empty hook. The mediator calls it right after choosing a container and before reading
        /// GUIController and GUIProfile.
        /// </summary>
        public virtual void PassParametersToParentClassContainer() { }

        public override string ToString()
        {
            // All three properties are dereferenced, so each must be non-null or ToString throws.
            StringBuilder guiContainerString = new StringBuilder();
            
            guiContainerString.AppendLine(GUIDeviceParameters.ToString());
            guiContainerString.AppendLine(GUIController.ToString());
            guiContainerString.AppendLine(GUIProfile.ToString());

            return guiContainerString.ToString();
        }
    }
}
