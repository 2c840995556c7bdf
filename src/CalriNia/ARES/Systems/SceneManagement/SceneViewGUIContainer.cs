/*
 * Holds the Inspector-chosen controller type and profile for the scene view, and copies them into
 * the base container's own fields when asked.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// <see cref="BaseCalnoDexGUIContainer"/> that passes the parameters (GUI controller and GUI profile) to its base class.
    /// </summary>
    [Serializable]
    public class SceneViewGUIContainer : BaseCalnoDexGUIContainer
    {
        #region SERIALIZATION FIELDS
        
        /// <summary>
        /// MRTK's Implements attribute limits the Inspector type picker to implementers of
        /// IARESSceneViewGUIController.
        /// </summary>
        [Implements(typeof(IARESSceneViewGUIController), TypeGrouping.None)] 
        [SerializeField] 
        private SystemType _GUIController;
         
        [SerializeField] 
        private SceneViewGUIProfile _GUIProfile;
        #endregion

        #region IMPLEMENTATION
        
        /// <summary>
        /// The base container's fields receive the Inspector values only through this copy.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }

        #endregion
    }
}
