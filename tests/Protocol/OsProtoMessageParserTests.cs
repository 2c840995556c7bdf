/*
 * Checks the OsProto receive path end to end. A message is framed by OsprotoProtocol.Build, sent
 * as a UDP datagram over loopback and unframed by Parse. OsProtoMessageParser then turns it back
 * into a typed message chosen by the frame's message id. The file also checks that a request route
 * parses to its request type, that a payload not matching the named message yields a Nack response
 * instead of an exception, and that a frame with a wrong first byte throws.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using _Absorber.OsProto;
using Absorber.Protocol;
using Google.Protobuf;
using Xunit;

namespace Tests.Protocol
{
    // 005's UDP path: an OsProto frame arrives in a datagram, OsprotoProtocol unframes it and
    // OsProtoMessageParser picks the message type from the frame's MessageId.
    public class OsProtoMessageParserTests
    {
        /// <summary>
        /// Binding the receiver to port 0 picks a free port, which the sender then addresses. One
        /// datagram carries the whole frame, and its buffer is returned unchanged for parsing.
        /// </summary>
        private static async Task<byte[]> SendOverLoopback(byte[] datagram)
        {
            using var receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            using var sender = new UdpClient(AddressFamily.InterNetwork);
            await sender.SendAsync(datagram, datagram.Length, (IPEndPoint)receiver.Client.LocalEndPoint);
            return (await receiver.ReceiveAsync()).Buffer;
        }

        [Fact]
        public async Task AUdpPayloadBecomesTheMessageItsIdNames()
        {
            IMessage[] sent =
            {
                new Position { Latitude = 47.3769, Longitude = 8.5417, Altitude = 412.5f, Heading = 271f },
                new BatteryStatus { Voltage = 15.2f, RemainingPercentage = 64f },
                new WeaponFired { FiringObjectIdentifier = "gun-1", QuantityFired = 2 },
            };
            foreach (var message in sent)
            {
                var id = OsProtoMessageParser.GetMessageId(message);
                // The id from OsProtoMessageParser goes into the header alongside collector 3 and
                // sensor 0x0102, which are checked after the trip.
                var frame = OsprotoProtocol.Build(new OsprotoPacket(3, 0x0102, 7, id, message.ToByteArray()));

                var packet = OsprotoProtocol.Parse(await SendOverLoopback(frame));
                var parsed = OsProtoMessageParser.ParseMessage(packet.MessageId, packet.Message);

                // OsprotoProtocol and OsProtoMessageParser must map a message to the same id,
                // otherwise the parser would pick another type.
                Assert.Equal(OsprotoProtocol.GetMessageId(message), packet.MessageId);
                Assert.Equal((byte)3, packet.CollectorId);
                Assert.Equal((ushort)0x0102, packet.SensorId);
                // The exact type is checked first, then value equality of all fields.
                Assert.IsType(message.GetType(), parsed);
                Assert.Equal(message, parsed);
            }
            Assert.Equal(MessageId.OsprotoPosition, OsProtoMessageParser.GetMessageId(sent[0]));
            Assert.Equal(MessageId.OsprotoWeaponFired, OsProtoMessageParser.GetMessageId(sent[2]));
        }

        [Fact]
        public void ARequestRouteParsesToItsRequestType()
        {
            var request = new SetGimbalROIRequest { DeviceId = "uav-2", Latitude = 47.1, Longitude = 8.2, Altitude = 30f };

            var parsed = OsProtoMessageParser.ParseRequest(RequestRoutes.SetGimbalRoi, request.ToByteArray());

            Assert.Equal(request, Assert.IsType<SetGimbalROIRequest>(parsed));
        }

        [Fact]
        public void APayloadThatIsNotTheNamedMessageGivesANack()
        {
            var parsed = OsProtoMessageParser.ParseMessage(MessageId.OsprotoPosition, new byte[] { 0x0A, 0xFF, 0x01 });

            // The three bytes do not form a valid Position. The parser answers with a
            // GenericResponse carrying Nack rather than throwing.
            Assert.Equal(Result.Nack, Assert.IsType<GenericResponse>(parsed).Result);
        }

        [Fact]
        public void AFrameWithAWrongFirstByteIsRejected()
        {
            var frame = OsprotoProtocol.Build(new OsprotoPacket(1, 1, 0, MessageId.OsprotoHeartbeat, new Heartbeat { Status = true }.ToByteArray()));
            frame[0] = 0x00;

            // Assert.Throws matches only the exact type, so Parse must throw a plain Exception
            // here.
            Assert.Throws<Exception>(() => OsprotoProtocol.Parse(frame));
        }
    }
}
