/*
 * Serializable snapshot of position, rotation and scale. It can be filled from raw values, from a
 * pose plus a scale, or from a Transform, and its defaults are the identity transform.
 */
using System;
using System.Xml.Serialization;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Assembly.Utilities
{
    /// <summary>
    /// Plain public fields let both Unity and XmlSerializer store these values, and XmlSerializer
    /// relies on the parameterless constructor.
    /// </summary>
    [Serializable]
    [XmlRoot(Namespace = "TransformData")]
    public class TransformData
    {
        public Vector3 Position = Vector3.zero;
        public Quaternion Rotation = Quaternion.identity;
        public Vector3 Scale = Vector3.one;

        public TransformData()
        {
        }

        public TransformData(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }

        public TransformData(MixedRealityPose pose, Vector3 scale)
        {
            Position = pose.Position;
            Rotation = pose.Rotation;
            Scale = scale;
        }

        /// <summary>
        /// With worldSpace true, it reads world position, world rotation and lossyScale; with
        /// false, it reads the values relative to the parent.
        /// </summary>
        public TransformData(Transform transform, bool worldSpace = true)
        {
            Position = worldSpace ? transform.position : transform.localPosition;
            Rotation = worldSpace ? transform.rotation : transform.localRotation;
            Scale = worldSpace ? transform.lossyScale : transform.localScale;
        }
    }
}
