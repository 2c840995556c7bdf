// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Utils conversions (streaming SDK): native matrices to Unity matrices.
using CalriNia.Isar.Native;
using UnityEngine;

namespace CalriNia.Isar.Utils
{
    public static class IsarMatrixExtensions
    {
        /// <summary>Row-major native values into a Unity matrix; an empty matrix gives identity.</summary>
        public static Matrix4x4 ToUnity(this IsarMatrix4x4 matrix)
        {
            if (matrix.m == null || matrix.m.Length < 16) return Matrix4x4.identity;
            var result = new Matrix4x4();
            for (var row = 0; row < 4; row++)
            for (var column = 0; column < 4; column++)
                result[row, column] = matrix.m[row * 4 + column];
            return result;
        }
    }
}
