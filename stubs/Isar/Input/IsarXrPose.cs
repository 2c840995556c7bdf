// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.Input.IsarXrPose (streaming SDK): the client's head pose and per-eye projections.
using System;
using CalriNia.Isar.Native;

namespace CalriNia.Isar.Native.Input
{
    [Serializable]
    public struct IsarXrPose
    {
        public IsarMatrix4x4 viewLeft;
        public IsarMatrix4x4 viewRight;
        public IsarMatrix4x4 projLeft;
        public IsarMatrix4x4 projRight;
        public long timestampNs;
    }
}
