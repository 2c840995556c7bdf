// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.CameraProperties (streaming SDK): exposure and focus settings of a client camera.
using System;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct CameraProperties
    {
        public bool autoExposure;
        public bool autoFocus;
        public float exposure;
        public float focus;
    }
}
