using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// This container class is used by a custom inspector which will show
    /// the implemented classes of ICalriNiaImageTrackingGUIController
    /// and the image tracking GUI profile.
    /// </summary>
    [System.Serializable]
    public class ImageTrackingGUIContainer : BaseCalnoDexGUIContainer
    {
        /// <summary>
        /// These fields let the inspector pick from types implementing
        /// ICalriNiaImageTrackingGUIController. The base class fields receive the values only when
        /// PassParametersToParentClassContainer copies them.
        /// </summary>
        [SerializeField]
        [Implements(typeof(ICalriNiaImageTrackingGUIController), TypeGrouping.None)]
        private SystemType _GUIController;

        [SerializeField]
        private ImageTrackingGUIProfile _GUIProfile;

        /// <summary>
        /// This method pass the pramters so you can reference it from the base class.
        /// </summary>
        public override void PassParametersToParentClassContainer()
        {
            base._GUIController = _GUIController;
            base._GUIProfile = _GUIProfile;
        }
    }
}
