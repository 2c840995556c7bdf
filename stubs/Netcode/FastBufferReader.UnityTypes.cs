// Stand-in for Unity.Netcode.FastBufferReader (Netcode for GameObjects): readers for UnityEngine math types (raw bytes).
using UnityEngine;

namespace Unity.Netcode
{
    public partial struct FastBufferReader
    {
        public void ReadValueSafe(out Vector2 value) => value = ReadRaw<Vector2>();

        /// <summary>
        /// Here each ReadValue is the same bounds-checked read as ReadValueSafe and throws
        /// OverflowException past the end. Netcode's ReadValue skips that check in release builds,
        /// and in the editor it expects an earlier TryBeginRead.
        /// </summary>
        public void ReadValue(out Vector2 value) => value = ReadRaw<Vector2>();

        public void ReadValueSafe(out Vector2[] value) => value = ReadUnmanagedArray<Vector2>();

        public void ReadValueSafe(out Vector3 value) => value = ReadRaw<Vector3>();

        public void ReadValue(out Vector3 value) => value = ReadRaw<Vector3>();

        public void ReadValueSafe(out Vector3[] value) => value = ReadUnmanagedArray<Vector3>();

        public void ReadValueSafe(out Vector4 value) => value = ReadRaw<Vector4>();

        public void ReadValue(out Vector4 value) => value = ReadRaw<Vector4>();

        public void ReadValueSafe(out Vector4[] value) => value = ReadUnmanagedArray<Vector4>();

        public void ReadValueSafe(out Quaternion value) => value = ReadRaw<Quaternion>();

        public void ReadValue(out Quaternion value) => value = ReadRaw<Quaternion>();

        public void ReadValueSafe(out Quaternion[] value) => value = ReadUnmanagedArray<Quaternion>();

        public void ReadValueSafe(out Color value) => value = ReadRaw<Color>();

        public void ReadValue(out Color value) => value = ReadRaw<Color>();

        public void ReadValueSafe(out Color[] value) => value = ReadUnmanagedArray<Color>();

        public void ReadValueSafe(out Color32 value) => value = ReadRaw<Color32>();

        public void ReadValue(out Color32 value) => value = ReadRaw<Color32>();

        public void ReadValueSafe(out Color32[] value) => value = ReadUnmanagedArray<Color32>();

        public void ReadValueSafe(out Ray value) => value = ReadRaw<Ray>();

        public void ReadValue(out Ray value) => value = ReadRaw<Ray>();

        public void ReadValueSafe(out Ray[] value) => value = ReadUnmanagedArray<Ray>();

        public void ReadValueSafe(out Vector2Int value) => value = ReadRaw<Vector2Int>();

        public void ReadValue(out Vector2Int value) => value = ReadRaw<Vector2Int>();

        public void ReadValueSafe(out Vector2Int[] value) => value = ReadUnmanagedArray<Vector2Int>();

        public void ReadValueSafe(out Vector3Int value) => value = ReadRaw<Vector3Int>();

        public void ReadValue(out Vector3Int value) => value = ReadRaw<Vector3Int>();

        public void ReadValueSafe(out Vector3Int[] value) => value = ReadUnmanagedArray<Vector3Int>();
    }
}
