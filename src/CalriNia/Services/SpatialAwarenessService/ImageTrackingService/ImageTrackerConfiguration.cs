/*
 * A Unity asset naming the image tracker type, the image target prefabs and a raycast type, each
 * chosen in the Inspector. CalriNiaImageTrackingService.Initialize creates the tracker from
 * ImageTracker with Activator.CreateInstance, so the chosen type needs a public parameterless
 * constructor, and it registers only the first element of ImageTargets.
 */
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.ImageTrackingService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.ImageTrackingService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Spatial Awareness Service/Image Tracking Sub-Service/Image Tracker Configuration", fileName = "CalriNiaImageTrackingServiceImageTrackerConfiguration", order = 19)]
    public class ImageTrackerConfiguration : ScriptableObject, IImageTrackerConfiguration
    {
        [SerializeField]
        [Implements(typeof(IImageTracker), TypeGrouping.ByNamespaceFlat)]
        private SystemType _imageTrackerType;
        public SystemType ImageTracker
        {
            get => _imageTrackerType;
        }

        /// <summary>
        /// Needs at least one prefab when used by CalriNiaImageTrackingService, which reads element
        /// zero and exposes this same list as TrackableObjects.
        /// </summary>
        [SerializeField]
        private List<GameObject> _imageTargets;
        public List<GameObject> ImageTargets
        {
            get => _imageTargets;
        }

        /// <summary>
        /// Restricted in the Inspector to types implementing ICalriNiaRayCast.
        /// </summary>
        [SerializeField]
        [Implements(typeof(ICalriNiaRayCast), TypeGrouping.ByNamespaceFlat)]
        [Tooltip("The Raycast System you are using. Different Raycast Systems have different advantages and disadvantages.")]
        private SystemType _rayCastType;
        public SystemType RayCast
        {
            get => _rayCastType;
        }
    }
}
