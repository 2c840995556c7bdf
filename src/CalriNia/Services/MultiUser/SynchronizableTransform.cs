/*
 * Keeps a cached local position, rotation and scale for one GameObject under a network id. It
 * copies these values between the object's Transform, the cache and a byte form. Sending code
 * refreshes the cache with Update, then calls ToBytes, which stamps a rising send counter.
 * Receiving code fills the cache with FromBytes, then writes it onto a Transform with Apply or
 * ApplyTo.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Transform Synchronized From Gateway And Sent To The Gateway
    /// </summary>
    [Serializable]
    public class SynchronizableTransform : ISynchronizable
    {
        /// <summary>
        /// Raised by each ToBytes call, so successive serialized copies carry increasing ids;
        /// MessageIDReceive holds the id read by the latest FromBytes instead.
        /// </summary>
        public ulong MessageIDSend;
        public ulong MessageIDReceive;

        public uint NetworkId;

        public Vector3 LocalPosition;
        public Quaternion LocalRotation;
        public Vector3 LocalScale;

        public GameObject GameObject;

        public float LastSendTime;

        /// <summary>
        /// Unity's Vector3 and Quaternion comparisons are approximate, so tiny float drift counts
        /// as unchanged. This needs GameObject set, which the parameterless constructor leaves
        /// unset.
        /// </summary>
        public bool IsDifferentToTransformValues => LocalPosition != GameObject.transform.localPosition ||
                                                    LocalRotation != GameObject.transform.localRotation ||
                                                    LocalScale != GameObject.transform.localScale;

        public SynchronizableTransform()
        {
        }

        /// <summary>
        /// The send counter starts at 0, so the first ToBytes sends id 1.
        /// </summary>
        public SynchronizableTransform(uint networkId, Transform transform)
        {
            GameObject = transform.gameObject;
            NetworkId = networkId;

            LocalPosition = transform.localPosition;
            LocalRotation = transform.localRotation;
            LocalScale = transform.localScale;
            MessageIDSend = 0;
        }

        public void Update(Transform transform)
        {
            LocalPosition = transform.localPosition;
            LocalRotation = transform.localRotation;
            LocalScale = transform.localScale;
        }

        /// <summary>
        /// Reads from the stored GameObject and records the given time, unlike the other Update,
        /// which reads a passed Transform and leaves LastSendTime alone.
        /// </summary>
        public void Update(float lastSendTime)
        {
            LocalPosition = GameObject.transform.localPosition;
            LocalRotation = GameObject.transform.localRotation;
            LocalScale = GameObject.transform.localScale;
            LastSendTime = lastSendTime;
        }

        public void ApplyTo(Transform transform)
        {
            transform.localPosition = LocalPosition;
            transform.localRotation = LocalRotation;
            transform.localScale = LocalScale;
        }

        public void Apply()
        {
            GameObject.transform.localPosition = LocalPosition;
            GameObject.transform.localRotation = LocalRotation;
            GameObject.transform.localScale = LocalScale;
        }


        /// <summary>
        /// Field order must match ToBytes: ulong id, uint network id, position, rotation, scale.
        /// The id goes to MessageIDReceive, so the send counter is left alone, and GameObject is
        /// not set here.
        /// </summary>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            MessageIDReceive = serializationProvider.ReadULong(ref bytes);
            NetworkId = serializationProvider.ReadUInt(ref bytes);

            LocalPosition = serializationProvider.ReadVector3(ref bytes);
            LocalRotation = serializationProvider.ReadQuaternion(ref bytes);
            LocalScale = serializationProvider.ReadVector3(ref bytes);
        }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // Incremented before serializing, so after the first call (0 to 1) the message id
            // equals the number of ToBytes calls.
            MessageIDSend++;

            byte[] messageID = serializationProvider.ToBytes(MessageIDSend);

            byte[] netID = serializationProvider.ToBytes(NetworkId);

            // position
            byte[] pos = serializationProvider.ToBytes(LocalPosition);
            // rotation
            byte[] rot = serializationProvider.ToBytes(LocalRotation);
            // scale
            byte[] localScale = serializationProvider.ToBytes(LocalScale);

            ByteBuffer buf = new ByteBuffer(new[] {messageID, netID, pos, rot, localScale});
            return buf.Array;
        }
    }
}
