using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI
{
    /// <summary>
    /// This class represents the base functionality that every GUIContainer (that handles the instantiation of the GUIElement)
    /// has to provide. This class must be derived by other classes that are specialized in a certain type of GUIElement
    /// (e.g., classes that represents a GUI that contains 2D Canvas or GUI in 3D space). The class is instantiated and triggered
    /// by a CalriNiaGUIMediator instance.
    /// </summary>
    /// <typeparam name="TGUIProfile">GUIProfile scriptable object referenced in the GUIContainer.
    /// Has to be derived from BaseCalnoDexGUIProfile.</typeparam>
    [Serializable]
    public abstract class ARESBaseCalriNiaGUIContainer<TGUIProfile> : BaseCalnoDexGUIContainer where TGUIProfile : BaseCalnoDexGUIProfile
    {
        /// <summary>
        /// Serialized as TGUIProfile so the inspector accepts only the matching profile type.
        /// </summary>
        [SerializeField]
        private TGUIProfile _GUIProfile;

        protected abstract SystemType GetGUIControllerType { get; } 
        

        /// <summary>
        /// Hands the controller type and the typed profile to the untyped fields of the base
        /// container.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            _GUIController = GetGUIControllerType;
            base._GUIProfile = _GUIProfile;
        }
        
    }
}
