// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.IsarMatrix4x4 (streaming SDK): a native row-major 4x4 matrix.
using System;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct IsarMatrix4x4
    {
        /// <summary>Sixteen values, row by row.</summary>
        public float[] m;
    }
}
