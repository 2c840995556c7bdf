using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    /// <summary>
    /// Stores parameters used for configuring the VisionLib tracking with 3D model techniques.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Model Tracking/Settings/Tracking Sensitive Parameters", fileName = "TrackingSensitiveParametersProfile.asset", order = 1)]
    public class TrackingSensitiveParameters : ScriptableObject
    {
        /// <summary>
        /// Both start at zero in a new asset. The init and tracking phases each take their own
        /// value.
        /// </summary>
        [SerializeField]
        private float _minInlierRatioInit;
        [SerializeField]
        private float _minInlierRatioTracking;

        public float MinInlierRatioInit => _minInlierRatioInit;
        public float MinInlierRatioTracking => _minInlierRatioTracking;
    }
}
