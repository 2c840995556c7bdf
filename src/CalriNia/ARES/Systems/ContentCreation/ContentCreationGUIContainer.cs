using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Utilities.Enums;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System;
using UnityEngine;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// GUI container for Content Creation window
    /// </summary> 
    [Serializable]
    public class ContentCreationGUIContainer : MultiPanelWindowGUIContainer<ContentCreationMode>
    {
        /// <summary>
        /// The Implements attribute limits the inspector type picker to types implementing
        /// ICalriNiaMultiPanelWindowGUIController&lt;ContentCreationMode&gt;.
        /// </summary>
        [Implements(typeof(ICalriNiaMultiPanelWindowGUIController<ContentCreationMode>), TypeGrouping.None)]
        [SerializeField] private SystemType _GUIController;
        [SerializeField] private ContentCreationWindowGUIProfile _GUIProfile;

        public override MultiPanelWindowGUIProfile<ContentCreationMode> MultiPanelWindowGUIProfile => _GUIProfile;

        /// <summary>
        /// The serialized concrete fields are copied into the base class fields of the same names,
        /// which this class hides. Until this runs, the base class holds its own values.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            // Passing the implemented interface type to the parent class.
            base._GUIController = _GUIController;
            // Passing the concrete implementation of MultiPanelWindowGUIContainer<ContentCreationMode> to the parent class.
            base._GUIProfile = _GUIProfile;
        }
    }
}
