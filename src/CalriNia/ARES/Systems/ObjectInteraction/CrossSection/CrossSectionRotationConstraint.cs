using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    /// <summary>
    /// The default RotationAxisContraint hard checks against quaternion identity dont measuring angle differences resulting in not beeing able to reset a rotation axis constrained toggle, this modified versions measures angles between last rotation and applies the hard reset if difference is small enough
    /// We can not do this in the Experience project, because the package is read only
    /// </summary>
    public class CrossSectionRotationConstraint : RotationAxisConstraint
    {
        /// <summary>
        /// The last world rotation seen. A change against it means a rotation has just been
        /// applied.
        /// </summary>
        private Quaternion _lastRotation;

        // Start is called before the first frame update
        private void Start()
        {
            _lastRotation = transform.rotation;
        }

        // Update is called once per frame
        private void Update()
        {
            var currentRotation = transform.rotation;

            if (currentRotation == _lastRotation)
                return;

            // Every change of rotation refreshes the manipulation start pose. The constraint then
            // measures from the latest rotation and not from the pose at the start of the gesture.
            _lastRotation = currentRotation;
            // Measures the current rotation into cache after each rotation
            worldPoseOnManipulationStart = new MixedRealityTransform(transform);
        }
    }
}
