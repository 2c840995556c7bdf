/*
 * Holds a position and rotation pair used as an origin, with a shared identity value. It is sent
 * over Netcode as a full Vector3 and a full Quaternion.
 */
using System;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network.Primatives
{

    public struct NetAlignmentSpaceOrigin : INetworkSerializable, IEquatable<NetAlignmentSpaceOrigin>
    {
        public static NetAlignmentSpaceOrigin Identity { get; } = new NetAlignmentSpaceOrigin(Vector3.zero, Quaternion.identity);

        public Vector3 position;
        public Quaternion rotation;

        public NetAlignmentSpaceOrigin(Vector3 position, Quaternion rotation) {
			this.position = position;
			this.rotation = rotation;
		}

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref position);
            serializer.SerializeValue(ref rotation);
        }

        /// <summary>
        /// Vector3.Equals and Quaternion.Equals compare components exactly, unlike the approximate
        /// == operators.
        /// </summary>
        public bool Equals(NetAlignmentSpaceOrigin other) => position.Equals(other.position) && rotation.Equals(other.rotation);

        public override string ToString() => $"{position} : {rotation}";
    }
}
