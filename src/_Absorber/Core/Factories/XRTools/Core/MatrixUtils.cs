using UnityEngine;

namespace _Absorber.Core.Factories.XRTools.Core
{
    /// <summary>
    /// Applies a stored TRS matrix (world position, world rotation, local scale) back to a transform.
    /// </summary>
    public static class MatrixUtils
    {
        public static void SetTransformFromMatrix(Transform transform, ref Matrix4x4 matrix)
        {
            transform.position = matrix.GetPosition();
            transform.rotation = matrix.rotation;
            transform.localScale = matrix.lossyScale;
        }
    }
}
