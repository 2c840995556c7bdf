// Stand-in for Unity.Netcode.FastBufferWriter (Netcode for GameObjects): writers for UnityEngine math types (raw bytes).
using UnityEngine;

namespace Unity.Netcode
{
    public partial struct FastBufferWriter
    {
        public void WriteValueSafe(in Vector2 value) => WriteRaw(value);

        /// <summary>
        /// WriteValue here reserves room and grows the buffer just like WriteValueSafe. In Netcode
        /// it writes unchecked in release builds, and in the editor it needs an earlier
        /// TryBeginWrite.
        /// </summary>
        public void WriteValue(in Vector2 value) => WriteRaw(value);

        public void WriteValueSafe(Vector2[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Vector3 value) => WriteRaw(value);

        public void WriteValue(in Vector3 value) => WriteRaw(value);

        public void WriteValueSafe(Vector3[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Vector4 value) => WriteRaw(value);

        public void WriteValue(in Vector4 value) => WriteRaw(value);

        public void WriteValueSafe(Vector4[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Quaternion value) => WriteRaw(value);

        public void WriteValue(in Quaternion value) => WriteRaw(value);

        public void WriteValueSafe(Quaternion[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Color value) => WriteRaw(value);

        public void WriteValue(in Color value) => WriteRaw(value);

        public void WriteValueSafe(Color[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Color32 value) => WriteRaw(value);

        public void WriteValue(in Color32 value) => WriteRaw(value);

        public void WriteValueSafe(Color32[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Ray value) => WriteRaw(value);

        public void WriteValue(in Ray value) => WriteRaw(value);

        public void WriteValueSafe(Ray[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Vector2Int value) => WriteRaw(value);

        public void WriteValue(in Vector2Int value) => WriteRaw(value);

        public void WriteValueSafe(Vector2Int[] value) => WriteUnmanagedArray(value);

        public void WriteValueSafe(in Vector3Int value) => WriteRaw(value);

        public void WriteValue(in Vector3Int value) => WriteRaw(value);

        public void WriteValueSafe(Vector3Int[] value) => WriteUnmanagedArray(value);
    }
}
