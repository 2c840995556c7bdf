using System.Runtime.InteropServices;

namespace _Absorber.Core.Utility.Mavlink.MAVLink
{
    /// <summary>
    /// GLOBAL_POSITION_INT (message 33): the filtered global position. Fields in wire order:
    /// lat/lon in degrees * 1E7, altitudes in millimetres, speeds in cm/s, heading in cdeg.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct mavlink_global_position_int_t
    {
        public uint time_boot_ms;
        public int lat;
        public int lon;
        public int alt;
        public int relative_alt;
        public short vx;
        public short vy;
        public short vz;
        public ushort hdg;
    }
}
