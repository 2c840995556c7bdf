/*
 * A Unity asset holding Inspector-chosen settings for a bar code tracker: the tracker type, a
 * raycast type and the prefab spawned for each detected code. CalriNiaBarCodeService.Initialize
 * creates the tracker from QRTracker with Activator.CreateInstance, so the chosen type needs a
 * public parameterless constructor, and passes BarCodeObjectPrefab to that tracker's Initialize.
 */
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.VeldeLin.Definitions.SpatialAwarenessService.BarCodeService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Services.SpatialAwarenessService.BarCodeService
{
    [CreateAssetMenu(menuName = "CalriNia/Services/Spatial Awareness Service/Bar Code Sub-Service/Bar Code Tracker Configuration", fileName = "CalriNiaBarCodeServiceBarCodeTrackerConfiguration", order = 18)]
    public class BarCodeTrackerConfiguration : ScriptableObject, IBarCodeTrackerConfiguration
    {
        /// <summary>
        /// The Implements attribute limits the Inspector's type picker to IBarCodeTracker
        /// implementations found in the project.
        /// </summary>
        [SerializeField]
        [Implements(typeof(IBarCodeTracker), TypeGrouping.ByNamespaceFlat)]
        private SystemType _barCodeTrackerType;
        public SystemType QRTracker
        {
            get => _barCodeTrackerType;
        }

        [SerializeField]
        [Implements(typeof(ICalriNiaRayCast), TypeGrouping.ByNamespaceFlat)]
        [Tooltip("The Raycast System you are using. Different Raycast Systems have different advantages and disadvantages.")]
        private SystemType _rayCastType;
        public SystemType RayCast
        {
            get => _rayCastType;
        }

        [SerializeField, Tooltip("The object that gets spawned for the new bar codes detected, and the one, who's Transform gets updated by the service.")]
        public GameObject _barCodeObjectPrefab;
        public GameObject BarCodeObjectPrefab
        {
            get => _barCodeObjectPrefab;
        }
    }
}
