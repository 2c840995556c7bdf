/*
 * Editor-created asset of tracking parameters; each value is set in the inspector and exposed
 * through a getter with no setter, so code can read but not change them.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    /// <summary>
    /// Stores parameters used for configuring the VisionLib tracking with 3D model techniques.
    /// </summary>
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/Model Tracking/Settings/Tracking Parameters", fileName = "TrackingParametersProfile.asset", order = 1)]
    public class TrackingParameters : ScriptableObject
    {
        /// <summary>
        /// Unless changed in the inspector, a new asset starts with metric m, Laplace threshold 10,
        /// normal threshold 0.3 and key frame distance 5.
        /// </summary>
        [SerializeField]
        private TrackingMetric _metric = TrackingMetric.m;
        [SerializeField]
        private float _laplaceThreshold = 10;
        [SerializeField]
        private float _normalThreshold = 0.3f;

        /// <summary>
        /// This field and the two relative search lengths have no initializer, so a new asset
        /// starts them at zero.
        /// </summary>
        [SerializeField]
        private int _lineGradientThreshold;
        [SerializeField]
        private float _lineSearchLengthInitRelative;
        [SerializeField]
        private float _lineSearchLengthTrackingRelative;
        [SerializeField]
        private int _keyFrameDistance = 5;

        public TrackingMetric Metric => _metric;

        public float LaplaceThreshold => _laplaceThreshold;

        public float NormalThreshold => _normalThreshold;

        public int LineGradientThreshold => _lineGradientThreshold;

        public float LineSearchLengthInitRelative => _lineSearchLengthInitRelative;

        public float LineSearchLengthTrackingRelative => _lineSearchLengthTrackingRelative;

        public int KeyFrameDistance => _keyFrameDistance;
    }
}
