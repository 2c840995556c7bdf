/*
 * Checks the framing of AbsprotoProtocol. Build wraps a packet's payload between a header and a
 * trailer, and Parse reverses it. Parse also rejects a wrong first byte and returns null for a
 * frame whose payload has not fully arrived.
 */
using System;
using Google.Protobuf;
using Launcher.Protocol;
using Xunit;

namespace Tests.Protocol
{
    // 021's framing: A5, network id (LE64), message id (LE16), counter, length (LE16), payload,
    // trailer 01 02.
    public class AbsprotoProtocolTests
    {
        [Fact]
        public void BuildFramesAndParseUnframesAPacket()
        {
            var status = new RoomStatus { RoomId = 3, RoomName = "Ops", ConnectedUsers = 2 };
            var payload = status.ToByteArray();
            int messageId = AbsprotoProtocol.GetMessageId(status);
            // The network id 0x0807060504030201, written little-endian, gives bytes 01 through 08
            // at offsets 1 to 8.
            var frame = AbsprotoProtocol.Build(new AbsprotoPacket(0x0807060504030201UL, 9, messageId, payload));

            Assert.Equal(AbsprotoProtocol.ABSPROTO_IDENTIFIER, frame[0]);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, frame[1..9]);
            // Offsets 9 to 13 hold the message id's low byte and then 0, the counter 9, and the
            // payload length's low byte and then 0. The zero high bytes hold because the id and
            // this short payload each fit in one byte.
            Assert.Equal(new byte[] { (byte)messageId, 0, 9, (byte)payload.Length, 0 }, frame[9..14]);
            Assert.Equal(new byte[] { 1, 2 }, frame[^2..]);
            // The frame is the 14-byte header, plus the payload, plus the 2-byte trailer.
            Assert.Equal(14 + payload.Length + 2, frame.Length);

            var packet = AbsprotoProtocol.Parse(frame);
            Assert.Equal(0x0807060504030201UL, packet.NetworkId);
            Assert.Equal(9, packet.Counter);
            Assert.Equal(messageId, packet.MessageId);
            Assert.Equal(status, RoomStatus.Parser.ParseFrom(packet.Message));
        }

        [Fact]
        public void ParseRejectsAWrongFirstByte()
        {
            var frame = AbsprotoProtocol.Build(new AbsprotoPacket(1, 0, 0, new RoomStatus { RoomId = 1 }.ToByteArray()));
            frame[0] = 0x5A;

            // Assert.Throws matches only the exact type, so Parse must throw a plain Exception
            // here.
            Assert.Throws<Exception>(() => AbsprotoProtocol.Parse(frame));
        }

        [Fact]
        public void ParseWaitsForAFrameWhosePayloadHasNotAllArrived()
        {
            var frame = AbsprotoProtocol.Build(new AbsprotoPacket(1, 0, 0, new RoomStatus { RoomName = "Ops" }.ToByteArray()));

            // Cutting the last 3 bytes removes the 2-byte trailer and the last payload byte, and
            // Parse answers with null instead of throwing.
            Assert.Null(AbsprotoProtocol.Parse(frame[..^3]));
        }
    }
}
