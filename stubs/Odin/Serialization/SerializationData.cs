// Stand-in for Odin Serializer's Sirenix.Serialization.SerializationData: the Odin-only fields of an engine object, kept as bytes plus the engine objects they reference.
using System;
using System.Collections.Generic;

namespace Sirenix.Serialization
{
    [Serializable]
    public struct SerializationData
    {
        public DataFormat SerializedFormat;
        public byte[] SerializedBytes;
        public List<UnityEngine.Object> ReferencedUnityObjects;

        public bool HasData => SerializedBytes != null && SerializedBytes.Length > 0;

        public void Reset()
        {
            SerializedFormat = DataFormat.Binary;
            SerializedBytes = null;
            ReferencedUnityObjects?.Clear();
        }
    }
}
