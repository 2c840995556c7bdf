// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.CameraIntrinsics (streaming SDK): intrinsics of a client camera frame in pixels.
using System;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct CameraIntrinsics
    {
        public uint width;
        public uint height;
        public float focalLengthX;
        public float focalLengthY;
        public float cameraModelPrincipalPointX;
        public float cameraModelPrincipalPointY;
    }
}
