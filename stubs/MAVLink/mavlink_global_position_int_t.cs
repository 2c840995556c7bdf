// Stand-in for the MAVLink C# library's GLOBAL_POSITION_INT (#33) wire struct: fields in MAVLink's on-wire order, little endian.
using System.Runtime.InteropServices;

namespace _Absorber.Core.Utility.Mavlink.MAVLink
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, Size = 28)]
    public struct mavlink_global_position_int_t
    {
        /// <summary>Timestamp (ms since system boot).</summary>
        public uint time_boot_ms;
        /// <summary>Latitude, degE7.</summary>
        public int lat;
        /// <summary>Longitude, degE7.</summary>
        public int lon;
        /// <summary>Altitude (MSL), mm.</summary>
        public int alt;
        /// <summary>Altitude above home, mm.</summary>
        public int relative_alt;
        /// <summary>Ground speed along latitude, cm/s.</summary>
        public short vx;
        /// <summary>Ground speed along longitude, cm/s.</summary>
        public short vy;
        /// <summary>Ground speed down, cm/s.</summary>
        public short vz;
        /// <summary>Heading, cdeg; 65535 when unknown.</summary>
        public ushort hdg;
    }
}
