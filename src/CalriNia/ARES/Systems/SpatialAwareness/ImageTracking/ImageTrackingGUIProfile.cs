/*
 * Asset that holds the prefabs and settings that the image tracking GUI controller instantiates
 * and reads.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Raycast;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.ImageTracking
{
    /// <summary>
    /// Lets the profile be created from Unity's Assets &gt; Create menu.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Spatial Awareness/Image Tracking Handler GUI Profile", fileName = "ImageTrackingGUIProfile", order = 8)]
    public class ImageTrackingGUIProfile : BaseCalnoDexGUIProfile
    {
        public GameObject ImageTrackingGUIRetucule;
        /// <summary>
        /// Its root needs an ITrackingProgressVisualizer component that derives from
        /// CalriNiaGUIElement, because the controller gets that component and later casts it.
        /// </summary>
        public GameObject TrackingProgressVisualizer;
        public ImageTrackingVisualizer ReferencePointVisualizer;

        /// <summary>
        /// The Raycast System you are using. Different Raycast Systems have
        /// different advantages and disadvantages.
        /// </summary>
        [Tooltip("The Raycast System you are using. Different Raycast Systems have different advantages and disadvantages.")]
        [Implements(typeof(ICalriNiaRayCast), TypeGrouping.ByNamespaceFlat)]
        public SystemType RayCast;

        public float sampleRate = 0.3f;
    }
}
