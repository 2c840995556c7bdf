// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.Details.CameraHelper (model tracking SDK): conversions between Unity camera matrices and VisionLib poses.
using UnityEngine;

namespace Visometry.VisionLib.SDK.Core.Details
{
    public static class CameraHelper
    {
        /// <summary>Mirrors X (Unity is left-handed, VisionLib right-handed).</summary>
        public static readonly Matrix4x4 flipX = Matrix4x4.Scale(new Vector3(-1, 1, 1));

        /// <summary>Mirrors X and Y.</summary>
        public static readonly Matrix4x4 flipXY = Matrix4x4.Scale(new Vector3(-1, -1, 1));

        /// <summary>Splits a world-to-camera matrix into VisionLib translation and rotation.</summary>
        public static void WorldToCameraMatrixToVLPose(Matrix4x4 worldToCameraMatrix, ref Vector4 t, ref Quaternion q)
        {
            t = worldToCameraMatrix.GetColumn(3);
            q = worldToCameraMatrix.rotation;
        }

        /// <summary>The VisionLib pose of a Unity camera.</summary>
        public static void CameraToVLPose(Camera camera, Matrix4x4 rotationMatrix, out Vector4 t, out Quaternion q)
        {
            t = Vector4.zero;
            q = Quaternion.identity;
            WorldToCameraMatrixToVLPose(flipXY * rotationMatrix * camera.worldToCameraMatrix, ref t, ref q);
        }
    }
}
