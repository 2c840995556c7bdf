/*
 * Holds a four-part version number, with an int Major and byte Minor, Build and Revision, built
 * from numbers or from a three-part dotted string. It converts to System.Version and to dotted
 * text, and writes itself to and reads itself from bytes through the binary serialization provider
 * in a fixed field order.
 */
using System;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;

namespace CalriNia.VeldeLin.Definitions.General
{
    [Serializable]
    public class ServiceVersion : ISynchronizable
    {
        public int Major;
        /// <summary>
        /// Minor, Build and Revision are bytes, so each is limited to 0–255.
        /// </summary>
        public byte Minor;
        public byte Build;
        public byte Revision;

        /// <summary>
        /// System.Version throws ArgumentOutOfRangeException for negative components, so a negative
        /// Major fails here.
        /// </summary>
        public Version ToSystemVersion()
        {
            return new Version(Major, Minor, Build, Revision);
        }

        public ServiceVersion()
        {
            
        }

        public ServiceVersion(int major, byte minor, byte build)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = 0;
        }

        public ServiceVersion(int major, byte minor, byte build, byte revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        public ServiceVersion(string version)
        {
            if (string.IsNullOrWhiteSpace(version))
            {
                throw new ArgumentException("Version can not be null or empty!");
            }
            string[] versionSplit = version.Trim().Split('.');
            if (versionSplit.Length != 3)
            {
                throw new FormatException("Expected a string like \"XXX.XXX.XXX\" but got " + version);
            }
            if (!int.TryParse(versionSplit[0].Trim(), out Major))
            {
                throw new FormatException("Expected a version string like \"XXX.XXX.XXX\" but got " + version);
            }
            if (!byte.TryParse(versionSplit[1].Trim(), out Minor))
            {
                throw new FormatException("Expected a version string like \"XXX.XXX.XXX\" but got " + version);
            }
            if (!byte.TryParse(versionSplit[2].Trim(), out Build))
            {
                throw new FormatException("Expected a version string like \"XXX.XXX.XXX\" but got " + version);
            }
        }

        /// <summary>
        /// Concatenates Major, then Minor, then Build; FromBytes reads in this same order, and
        /// Revision is not written.
        /// </summary>
        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            byte[] majorArray = serializationProvider.ToBytes(Major);
            byte[] minorArray = serializationProvider.ToBytes(Minor);
            byte[] buildArray = serializationProvider.ToBytes(Build);
            return new ByteBuffer(majorArray, minorArray, buildArray).ToArray();
        }

        /// <summary>
        /// Reads an int Major, then byte Minor and byte Build, matching the ToBytes layout;
        /// Revision is left unchanged.
        /// </summary>
        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Major = serializationProvider.ReadInt(ref bytes);
            Minor = serializationProvider.ReadByte(ref bytes);
            Build = serializationProvider.ReadByte(ref bytes);
        }

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Build}.{Revision}";
        }
    }
}
