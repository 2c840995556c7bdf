/*
 * Encodes and decodes the binary Osproto frame. The frame is a 0xA5 marker, a collector byte, a
 * little-endian sensor id and message id, one counter byte, a little-endian payload length, the
 * payload, and the trailer 0x01 0x02, which gives 11 bytes of framing. One decoder reads a whole
 * byte array; the other reads from a stream's current position.
 */
using System;
using System.IO;
using Absorber.Protocol;
using Google.Protobuf;

namespace _Absorber.OsProto
{
    public class OsprotoProtocol
    {
        public const byte OSPROTO_IDENTIFIER = 0xA5;
        public const byte HEADER_LENGTH = 11;

        /// <summary>
        /// Unlike OsProtoMessageParser.GetMessageId, this is case-sensitive and throws
        /// ArgumentException when no Osproto-prefixed member exists.
        /// </summary>
        public static MessageId GetMessageId(IMessage message)
        {
            var messageName = message.Descriptor.Name;
            return (MessageId)Enum.Parse(typeof(MessageId), "Osproto" + messageName);
        }

        public static byte[] Build(OsprotoPacket packet)
        {
            byte[] buffer; 
            using (var outStream = new MemoryStream()) {
                outStream.WriteByte(OSPROTO_IDENTIFIER);
                outStream.WriteByte(packet.CollectorId);
                // Little-endian: sensor 0x1234 is written as 0x34 then 0x12.
                outStream.WriteByte((byte) (packet.SensorId & 0xFF));
                outStream.WriteByte((byte) (packet.SensorId >> 8 & 0xFF));
                outStream.WriteByte((byte) ((ushort) packet.MessageId & 0xFF));
                outStream.WriteByte((byte) ((ushort) packet.MessageId >> 8 & 0xFF));
                // Counter is truncated to its low byte, so 256 goes out as 0.
                outStream.WriteByte((byte) (packet.Counter & 0xFF));
                // Only the low 16 bits of the length are written; a 300-byte payload (0x012C)
                // gives 0x2C then 0x01.
                outStream.WriteByte((byte) (packet.Message.Length & 0xFF));
                outStream.WriteByte((byte) (packet.Message.Length >> 8 & 0xFF));
                outStream.Write(packet.Message, 0, packet.Message.Length);
                outStream.WriteByte(0x01);
                outStream.WriteByte(0x02);
                buffer = new byte[outStream.Length];
                
                buffer = outStream.ToArray();
            }

            return buffer;
        }

        public static OsprotoPacket Parse(byte[] data)
        {
            if (data == null)
                return null;
            // Needs the full 11-byte framing even for an empty payload; a short array yields null,
            // while a wrong marker byte throws.
            if (data.Length < HEADER_LENGTH)
                return null;
            if (data[0] != OSPROTO_IDENTIFIER)
                throw new Exception("UnknownProtocol");

            var collectorId = data[1];
            var sensorId = data[2] + (data[3] << 8);
            var messageId = data[4] + (data[5] << 8);
            var counter = (ushort)data[6];
            var msgLen = data[7] + (data[8] << 8);
            // If the buffer is shorter than the declared payload plus the framing, the method
            // returns null instead of a partial packet.
            if (data.Length < HEADER_LENGTH + msgLen)
                return null;

            var message = new byte[msgLen];
            for (var i = 0; i < msgLen; i++)
                message[i] = data[9 + i];

            var crc16 = data[9 + msgLen];
            var crc8 = data[9 + msgLen + 1];
            return new OsprotoPacket(collectorId, (ushort)sensorId, counter, (MessageId)messageId, message);
        }
                
        public static OsprotoPacket Parse(Stream stream)
        {
            // Needs a seekable stream with at least 11 bytes left; a later failure returns null
            // after the stream has already advanced past the bytes read.
            if (stream.Position + HEADER_LENGTH > stream.Length)
                return null;

            // Unlike the array overload, a wrong marker returns null instead of throwing.
            if (stream.ReadByte() != OSPROTO_IDENTIFIER)
            {
                return null;
            }

            var twoBytes = new byte[2];
            var collectorId = (byte)stream.ReadByte();
            if (stream.Read(twoBytes, 0, 2) != 2)
            {
                return null;
            }
            var sensorId = (twoBytes[1] << 8) | (twoBytes[0]);
            if (stream.Read(twoBytes, 0, 2) != 2)
            {
                return null;
            }
            var messageId = (twoBytes[1] << 8) | (twoBytes[0]);
            var counter = (ushort)stream.ReadByte();
            if (stream.Read(twoBytes, 0, 2) != 2)
            {
                return null;
            }
            var msgLen = (twoBytes[1] << 8) | (twoBytes[0]);
            var message = new byte[msgLen];
            if (stream.Read(message, 0, msgLen) != msgLen)
            {
                return null;
            }

            if (stream.Read(twoBytes, 0, 2) != 2)
            {
                return null;
            }
            // Read little-endian, the 0x01 0x02 written by Build becomes 0x0201.
            var checksum = (twoBytes[1] << 8) | (twoBytes[0]);
            if (checksum != 0x0201)
            {
                return null;
            }

            return new OsprotoPacket(collectorId, (ushort)sensorId, counter, (MessageId)messageId, message);
        }
    }
}
