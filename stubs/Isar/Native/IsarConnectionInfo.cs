// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.IsarConnectionInfo (streaming SDK): what was negotiated with a connected client.
using System;
using Calrinia.Stream;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct IsarConnectionInfo
    {
        public IsarVersion remoteVersion;
        public IsarDeviceType remoteDeviceType;
        public CodecType codecInUse;
        public IsarRenderConfig renderConfig;
    }
}
