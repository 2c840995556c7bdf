/*
 * Converts AbsprotoPacket objects to and from a little-endian byte frame. Build writes the 0xA5
 * identifier byte and the rest of a 14-byte header, then the payload and the trailer bytes 1 and
 * 2. Parse reads that layout back. It returns null for null or too-short input and throws when the
 * first byte is not the identifier. GetMessageId can supply a message type number from the
 * Protobuf descriptor.
 */
using Google.Protobuf;
using System;
using System.IO;

public class AbsprotoProtocol
{
    /// <summary>
    /// First byte of every frame; Parse throws for any other first byte.
    /// </summary>
    public const byte ABSPROTO_IDENTIFIER = 0xA5;
    public const byte HEADER_LENGTH = 6;

    /// <summary>
    /// Descriptor.Index is the type's position among its file's or parent type's message
    /// declarations, so the id follows declaration order.
    /// </summary>
    public static int GetMessageId(IMessage message)
    {
        return message.Descriptor.Index;
    }

    //NetworkId 64 uint64
    //MessageId 16 uint16
    //Counter    8 uint8
    //MessageLength 16 uint16
    //byte[] Message
    //Trailer bytes 1, 2
    //Little Endian
    public static byte[] Build(AbsprotoPacket packet)
    {
        using (var writer = new MemoryStream())
        {
            writer.WriteByte(ABSPROTO_IDENTIFIER);
            writer.WriteByte((byte)packet.NetworkId);
            writer.WriteByte((byte)(packet.NetworkId >> 8));
            writer.WriteByte((byte)(packet.NetworkId >> 16));
            writer.WriteByte((byte)(packet.NetworkId >> 24));
            writer.WriteByte((byte)(packet.NetworkId >> 32));
            writer.WriteByte((byte)(packet.NetworkId >> 40));
            writer.WriteByte((byte)(packet.NetworkId >> 48));
            writer.WriteByte((byte)(packet.NetworkId >> 56));

            // Only the low 16 bits of MessageId and the low 8 bits of Counter are written; e.g.
            // Counter 300 goes out as 44.
            writer.WriteByte((byte)packet.MessageId);
            writer.WriteByte((byte)(packet.MessageId >> 8));
            writer.WriteByte((byte)packet.Counter);

            // Only the low 16 bits of the length are written; e.g. 300 bytes become 0x2C then
            // 0x01.
            writer.WriteByte((byte)packet.Message.Length);
            writer.WriteByte((byte)(packet.Message.Length >> 8));

            writer.Write(packet.Message, 0, packet.Message.Length);

            writer.WriteByte((byte)1);
            writer.WriteByte((byte)2);

            // A 3-byte payload yields 14 + 3 + 2 = 19 bytes.
            return writer.ToArray();
        }
    }

    public static AbsprotoPacket Parse(byte[] data)
    {
        if (data == null)
        {
            return null;
        }

        if (data.Length < HEADER_LENGTH)
            return null;

        if (data[0] == ABSPROTO_IDENTIFIER)
        {
            const int fixedHeaderLength = 14;
            const int trailerLength = 2;
            // The 14 header bytes plus 2 trailer bytes form the smallest complete frame, which has
            // an empty payload.
            if (data.Length < fixedHeaderLength + trailerLength)
                return null;

            // Bytes 1 to 8 hold NetworkId with the lowest byte first.
            var networkId = ((UInt64)data[8]) << 56 | ((UInt64)data[7]) << 48| ((UInt64)data[6]) << 40 | ((UInt64)data[5]) << 32| ((UInt64)data[4]) << 24| ((UInt64)data[3]) << 16 | ((UInt64)data[2]) << 8 | ((UInt64)data[1]);
            var messageId = data[10] << 8 | data[9];
            var counter = ((ushort)data[11]);
            var packetLength = data[13] << 8 | data[12];

            // Rejects frames whose declared payload and trailer don't fit; bytes beyond them are
            // ignored.
            if (data.Length - fixedHeaderLength - trailerLength < packetLength)
                return null;

            var bytePacket = new byte[packetLength];
            int index = fixedHeaderLength;
            for (var i = 0; i < packetLength; i++)
            {
                bytePacket[i] = data[index + i];
            }
            var Footer = data[index + packetLength + 1];
            var Footer2 = data[index + packetLength + 0];
            return new AbsprotoPacket(networkId, counter, messageId, bytePacket);
        }
        else
        {
            //없는 패킷
            throw new Exception("UnknownProtocol");
        }
    }
}
