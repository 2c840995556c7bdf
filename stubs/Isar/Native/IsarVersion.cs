// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.IsarVersion (streaming SDK): a protocol or component version.
using System;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct IsarVersion
    {
        public int major;
        public int minor;
        public int patch;

        public IsarVersion(int major, int minor, int patch)
        {
            this.major = major;
            this.minor = minor;
            this.patch = patch;
        }

        public static Version ToSystemVersion(IsarVersion version) => new Version(version.major, version.minor, version.patch);

        public override string ToString() => $"{major}.{minor}.{patch}";
    }
}
