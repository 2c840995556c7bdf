/*
 * Records one transform's place in the hierarchy and its local pose. One constructor reads a live
 * Transform, and the other reads a TransformInfo with the same three values; both take the id and
 * parent id from the caller. Because position, rotation and scale are local, a reader must rebuild
 * parents before children to get world poses. ToBytes and FromBytes share one field order.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Peldevik
{
    public class PeldevikTransform : IPeldevikSerializable
    {
        public int Version { get; set; }
        public int TransformId { get; set; }
        //Can be -1 -> then it is the root
        public int ParentId { get; set; }

        public Vector3 LocalPosition { get; set; }
        public Quaternion LocalRotation { get; set; }
        public Vector3 LocalScale { get; set; }

        /// <summary>
        /// componentId becomes TransformId. The exporter passes a value from its shared counter, so
        /// it does not clash with asset or renderer ids.
        /// </summary>
        public PeldevikTransform(Transform transform, PeldevikVersion version, int componentId, int parentId)
        {
            Version = version.PeldevikTransformVersion;
            TransformId = componentId;
            ParentId = parentId;
            LocalPosition = transform.localPosition;
            LocalRotation = transform.localRotation;
            LocalScale = transform.localScale;
        }

        /// <summary>
        /// Used when a stored TransformInfo replaces the transform's current pose; no live
        /// Transform is read.
        /// </summary>
        public PeldevikTransform(TransformInfo overrideInfo, PeldevikVersion version, int componentId, int parentId)
        {
            Version = version.PeldevikTransformVersion;
            TransformId = componentId;
            ParentId = parentId;
            LocalPosition = overrideInfo.LocalPosition;
            LocalRotation = overrideInfo.LocalRotation;
            LocalScale = overrideInfo.LocalScale;
        }

        public PeldevikTransform()
        {
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] intVersion = serializationProvider.ToBytes(Version);
            byte[] transformId = serializationProvider.ToBytes(TransformId);
            byte[] parentId = serializationProvider.ToBytes(ParentId);
            // The vectors and quaternion are written as whole values and read back with
            // ReadVector3 and ReadQuaternion in the same order.
            byte[] localPosition = serializationProvider.ToBytes(LocalPosition);
            byte[] localRotation = serializationProvider.ToBytes(LocalRotation);
            byte[] localScale = serializationProvider.ToBytes(LocalScale);
            
            return new ByteBuffer(intVersion, transformId, parentId, localPosition, localRotation, localScale).Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            TransformId = serializationProvider.ReadInt(ref bytes);
            ParentId = serializationProvider.ReadInt(ref bytes);
            LocalPosition = serializationProvider.ReadVector3(ref bytes);
            LocalRotation = serializationProvider.ReadQuaternion(ref bytes);
            LocalScale = serializationProvider.ReadVector3(ref bytes);
        }
    }
}
