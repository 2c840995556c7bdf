/*
 * Pairs a MixedRealityPose with the space it was recorded in, so the pose can be serialized and
 * later applied to a transform.
 */
using System;
using System.Xml.Serialization;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Core.Definitions
{
    [Serializable, XmlRoot(Namespace = "PoseData")]
    public class PoseData
    {
        /// <summary>
        /// The world orientation in which the pose data was valid.
        /// </summary>
        [field: SerializeField]
        public WorldOrientation WorldOrientation { get; set; }

        /// <summary>
        /// The MixedRealityPose data itself.
        /// </summary>
        [field: SerializeField]
        public MixedRealityPose Pose { get; set; }

        /// <summary>
        /// Kept because XmlSerializer needs a public parameterless constructor to rebuild
        /// instances.
        /// </summary>
        public PoseData()
        {
        }

        /// <summary>
        /// Defaults to world space when no orientation is given.
        /// </summary>
        public PoseData(MixedRealityPose pose, WorldOrientation orientation = WorldOrientation.Global)
        {
            Pose = pose;
            WorldOrientation = orientation;
        }

        public void ApplyPoseToTransform(UnityEngine.Transform t)
        {
            // Any orientation other than Global or Local leaves the transform unchanged.
            switch (WorldOrientation)
            {
                case WorldOrientation.Global:
                    t.SetPositionAndRotation(Pose.Position, Pose.Rotation);
                    break;
                case WorldOrientation.Local:
                    t.SetLocalPositionAndRotation(Pose.Position, Pose.Rotation);
                    break;
            }
        }
    }
}
