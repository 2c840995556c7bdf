// Stand-in for the MAVLink C# library's MavlinkParse: reads MAVLink 1 and 2 frames from a stream and checks their X.25 checksums.
using System.Collections.Generic;
using System.IO;

namespace _Absorber.Core.Utility.Mavlink.MAVLink
{
    public class MavlinkParse
    {
        public const byte MAVLINK_STX_MAVLINK1 = 0xFE;
        public const byte MAVLINK_STX = 0xFD;
        private const byte MAVLINK_IFLAG_SIGNED = 0x01;
        private const int MAVLINK_SIGNATURE_BLOCK_LEN = 13;

        /// <summary>Name and CRC_EXTRA of the messages this reader knows (MAVLink common set).</summary>
        private static readonly Dictionary<uint, (string Name, byte CrcExtra)> MessageInfo = new()
        {
            { 0, ("HEARTBEAT", 50) },
            { 33, ("GLOBAL_POSITION_INT", 104) },
        };

        private readonly bool hasTimestamp;

        /// <param name="hasTimestamp">True when each frame in the stream is preceded by an 8-byte timestamp (tlog files).</param>
        public MavlinkParse(bool hasTimestamp = false)
        {
            this.hasTimestamp = hasTimestamp;
        }

        /// <summary>
        /// Reads the next frame: bytes before a start marker are skipped. Returns null at the end of
        /// the stream, for a frame cut short, for a frame whose checksum does not match, and for a
        /// message this reader does not know (it cannot check those). The stream is left after the
        /// bytes read.
        /// </summary>
        public MAVLinkMessage ReadPacket(Stream stream)
        {
            if (hasTimestamp && !ReadExactly(stream, new byte[8])) return null;

            int stx;
            do
            {
                stx = stream.ReadByte();
                if (stx < 0) return null;
            } while (stx != MAVLINK_STX && stx != MAVLINK_STX_MAVLINK1);

            var isV2 = stx == MAVLINK_STX;
            var headerLength = isV2 ? 10 : 6;
            var header = new byte[headerLength];
            header[0] = (byte)stx;
            if (!ReadExactly(stream, header, 1, headerLength - 1)) return null;

            int payloadLength = header[1];
            var signed = isV2 && (header[2] & MAVLINK_IFLAG_SIGNED) != 0;
            var frameLength = headerLength + payloadLength + 2 + (signed ? MAVLINK_SIGNATURE_BLOCK_LEN : 0);
            var frame = new byte[frameLength];
            System.Buffer.BlockCopy(header, 0, frame, 0, headerLength);
            if (!ReadExactly(stream, frame, headerLength, frameLength - headerLength)) return null;

            byte seq, sysid, compid;
            uint msgid;
            if (isV2)
            {
                seq = frame[4];
                sysid = frame[5];
                compid = frame[6];
                msgid = (uint)(frame[7] | frame[8] << 8 | frame[9] << 16);
            }
            else
            {
                seq = frame[2];
                sysid = frame[3];
                compid = frame[4];
                msgid = frame[5];
            }

            if (!MessageInfo.TryGetValue(msgid, out var info)) return null;

            var crc = Crc.Accumulate(frame, 1, headerLength - 1 + payloadLength, Crc.Init);
            crc = Crc.Accumulate(info.CrcExtra, crc);
            var crcOffset = headerLength + payloadLength;
            var received = (ushort)(frame[crcOffset] | frame[crcOffset + 1] << 8);
            if (crc != received) return null;

            var payload = new byte[payloadLength];
            System.Buffer.BlockCopy(frame, headerLength, payload, 0, payloadLength);
            return new MAVLinkMessage(frame, msgid, sysid, compid, seq, payload, info.Name, isV2);
        }

        private static bool ReadExactly(Stream stream, byte[] buffer) => ReadExactly(stream, buffer, 0, buffer.Length);

        private static bool ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var read = stream.Read(buffer, offset, count);
                if (read <= 0) return false;
                offset += read;
                count -= read;
            }

            return true;
        }

        /// <summary>The CRC-16/MCRF4XX (X.25) checksum MAVLink uses.</summary>
        private static class Crc
        {
            public const ushort Init = 0xFFFF;

            public static ushort Accumulate(byte data, ushort crc)
            {
                var tmp = (byte)(data ^ (byte)(crc & 0xFF));
                tmp ^= (byte)(tmp << 4);
                return (ushort)((crc >> 8) ^ (tmp << 8) ^ (tmp << 3) ^ (tmp >> 4));
            }

            public static ushort Accumulate(byte[] data, int offset, int count, ushort crc)
            {
                for (var i = offset; i < offset + count; i++) crc = Accumulate(data[i], crc);
                return crc;
            }
        }
    }
}
