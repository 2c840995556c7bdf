using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.Raycast;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Spatial Awareness/QR Code Reader GUI Profile", fileName = "QRCodeReaderGUIProfile", order = 17)]
    public class QRCodeReaderGUIProfile : BaseCalnoDexGUIProfile
    {
        public GameObject QRCodeScanningGUIReticule;

        public GameObject TrackingProgressVisualizer;

        /// <summary>
        /// Only types implementing ICalriNiaRayCast are offered. The handler builds the chosen type
        /// with Activator.CreateInstance, so it needs a public parameterless constructor.
        /// </summary>
        [Tooltip("The Raycast System you are using. Different Raycast Systems have different advantages and disadvantages.")]
        [Implements(typeof(ICalriNiaRayCast), TypeGrouping.ByNamespaceFlat)]
        public SystemType RayCast;
    }
}
