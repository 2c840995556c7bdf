/*
 * Serializable snapshot of a transform's local position, rotation and scale, stored in plain float
 * arrays. Position and scale hold x, y, z, and rotation holds quaternion x, y, z, w. Extension
 * methods capture a snapshot from a Transform and write one back.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    [System.Serializable]
    public class TransformData
    {
        public float[] Position = new float[3];
        public float[] Rotation = new float[4];
        public float[] Scale = new float[3];


        /// <summary>
        /// Defaults to position (0,0,0), identity rotation (0,0,0,1) and scale (1,1,1).
        /// </summary>
        public TransformData()
        {
            Position[0] = 0;
            Position[1] = 0;
            Position[2] = 0;

            Quaternion quaternion =  Quaternion.identity;
            Rotation[0] = quaternion.x;
            Rotation[1] = quaternion.y;
            Rotation[2] = quaternion.z;
            Rotation[3] = quaternion.w;

            Scale[0] = 1;
            Scale[1] = 1;
            Scale[2] = 1;
        }

        /// <summary>
        /// Captures local values, so applying the snapshot under a different parent gives a
        /// different world pose.
        /// </summary>
        public TransformData(Transform transform)
        {
            Position[0] = transform.localPosition.x;
            Position[1] = transform.localPosition.y;
            Position[2] = transform.localPosition.z;

            Rotation[0] = transform.localRotation.x;
            Rotation[1] = transform.localRotation.y;
            Rotation[2] = transform.localRotation.z;
            Rotation[3] = transform.localRotation.w;

            Scale[0] = transform.localScale.x;
            Scale[1] = transform.localScale.y;
            Scale[2] = transform.localScale.z;
        }

        /// <summary>
        /// Values are copied exactly as given, and the rotation is not normalized.
        /// </summary>
        public TransformData(Vector3 postion, Quaternion rotation, Vector3 localScale)
        {
            Position[0] = postion.x;
            Position[1] = postion.y;
            Position[2] = postion.z;

            Rotation[0] = rotation.x;
            Rotation[1] = rotation.y;
            Rotation[2] = rotation.z;
            Rotation[3] = rotation.w;

            Scale[0] = localScale.x;
            Scale[1] = localScale.y;
            Scale[2] = localScale.z;
        }
    }

    public static class TransformDataExtension
    {
        /// <summary>
        /// Writes local position, rotation and scale. The arrays must hold at least 3, 4 and 3
        /// elements.
        /// </summary>
        public static void SetFromTransformData(this Transform transform, TransformData transformData)
        {
            transform.localPosition = new Vector3(transformData.Position[0], transformData.Position[1], transformData.Position[2]);
            transform.localRotation = new Quaternion(transformData.Rotation[0], transformData.Rotation[1], transformData.Rotation[2], transformData.Rotation[3]);
            transform.localScale = new Vector3(transformData.Scale[0], transformData.Scale[1], transformData.Scale[2]);
        }

        public static TransformData ToTransformData(this Transform transform)
        {
            return new TransformData(transform);
        }
    }
}
