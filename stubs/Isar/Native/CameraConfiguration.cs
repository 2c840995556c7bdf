// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.CameraConfiguration (streaming SDK): a client camera resolution and frame rate.
using System;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct CameraConfiguration
    {
        public uint width;
        public uint height;
        public uint framerate;

        public CameraConfiguration(uint width, uint height, uint framerate)
        {
            this.width = width;
            this.height = height;
            this.framerate = framerate;
        }
    }
}
