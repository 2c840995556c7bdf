using System.Collections.Generic;
using System.IO;

namespace _Absorber.Core.Utility.Mavlink.MAVLink
{
    /// <summary>
    /// Reads MAVLink 1 and 2 packets from a byte stream. Only messages this project reads are
    /// known (their name, payload length and CRC seed); other packets are skipped.
    /// </summary>
    public class MavlinkParse
    {
        private const byte Mavlink1Start = 0xFE;
        private const byte Mavlink2Start = 0xFD;
        private const byte SignedFlag = 0x01;
        private const int SignatureLength = 13;

        private static readonly Dictionary<uint, (string name, byte crcExtra)> KnownMessages = new()
        {
            [33] = ("GLOBAL_POSITION_INT", 104),
        };

        private readonly bool _hasTimestamp;

        /// <param name="hasTimestamp">True when every packet in the stream is preceded by an
        /// 8-byte timestamp (as in telemetry logs).</param>
        public MavlinkParse(bool hasTimestamp = false)
        {
            _hasTimestamp = hasTimestamp;
        }

        /// <summary>
        /// Reads the next packet. Bytes before a start marker are skipped. Returns null (with the
        /// packet's bytes consumed) for an unknown message, a bad checksum or a packet cut off by
        /// the end of the stream.
        /// </summary>
        public MAVLinkMessage ReadPacket(Stream stream)
        {
            if (_hasTimestamp && !TryRead(stream, 8, out _))
                return null;

            int start;
            do
            {
                start = stream.ReadByte();
                if (start == -1) return null;
            } while (start != Mavlink1Start && start != Mavlink2Start);

            bool isMavlink2 = start == Mavlink2Start;
            if (!TryRead(stream, isMavlink2 ? 9 : 5, out var header))
                return null;

            int length = header[0];
            byte incompatFlags = isMavlink2 ? header[1] : (byte)0;
            byte seq = header[isMavlink2 ? 3 : 1];
            byte sysid = header[isMavlink2 ? 4 : 2];
            byte compid = header[isMavlink2 ? 5 : 3];
            uint msgid = isMavlink2 ? (uint)(header[6] | header[7] << 8 | header[8] << 16) : header[4];

            if (!TryRead(stream, length, out var payload) || !TryRead(stream, 2, out var crcBytes))
                return null;
            if (isMavlink2 && (incompatFlags & SignedFlag) != 0 && !TryRead(stream, SignatureLength, out _))
                return null;

            if (!KnownMessages.TryGetValue(msgid, out var info))
                return null;

            // The checksum covers the header after the start marker and the payload, then the
            // message's CRC seed.
            ushort crc = 0xFFFF;
            foreach (var b in header) crc = Accumulate(b, crc);
            foreach (var b in payload) crc = Accumulate(b, crc);
            crc = Accumulate(info.crcExtra, crc);
            if (crc != (ushort)(crcBytes[0] | crcBytes[1] << 8))
                return null;

            return new MAVLinkMessage(isMavlink2, seq, sysid, compid, msgid, info.name, payload);
        }

        /// <summary>
        /// One step of the CRC-16/MCRF4XX (X.25) checksum MAVLink uses.
        /// </summary>
        private static ushort Accumulate(byte data, ushort crc)
        {
            byte tmp = (byte)(data ^ (byte)(crc & 0xFF));
            tmp ^= (byte)(tmp << 4);
            return (ushort)((crc >> 8) ^ (tmp << 8) ^ (tmp << 3) ^ (tmp >> 4));
        }

        private static bool TryRead(Stream stream, int count, out byte[] bytes)
        {
            bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(bytes, read, count - read);
                if (n <= 0) return false;
                read += n;
            }

            return true;
        }
    }
}
