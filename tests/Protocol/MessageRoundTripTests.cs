/*
 * Checks that launcher and absorber protocol messages survive serialization. Each message is
 * written with ToByteArray, read back with its parser and compared by protobuf value equality. The
 * LaunchRequest carries a map entry holding an Any-packed string, which is unpacked again after
 * parsing. Descriptor checks confirm which file the room service messages depend on, and that the
 * Platform field of UserStatus points to the PlatformStatus descriptor itself. A second test shows
 * a parser refusing a truncated buffer.
 */
using Absorber.Protocol;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Launcher.Protocol;
using Xunit;

namespace Tests.Protocol
{
    // Messages of both protocols go to bytes and back through their parsers: generated classes,
    // first-commit classes (WeaponFired, PlatformStatus) and the descriptors they link to.
    public class MessageRoundTripTests
    {
        [Fact]
        public void MessagesRoundTripThroughTheirParsers()
        {
            var position = new Position { Latitude = 47.3769, Longitude = 8.5417, Altitude = 412.5f, Heading = 90f };
            var fired = new WeaponFired
            {
                FiringObjectIdentifier = "gun-1",
                QuantityFired = 3,
                FuseType = WeaponFired.Types.FuseTypeEnum.Contact10MsDelay,
            };
            var launch = new LaunchRequest { UserId = 7, ViewerType = SceneViewer.Ccr };
            launch.Args.Add("scene", Any.Pack(new StringValue { Value = "harbour" }));
            var user = new UserStatus
            {
                UserId = 7,
                UserName = "anna",
                Platform = new PlatformStatus { IP = "127.0.0.1", BatteryPercentage = 80, IsCharging = true },
                Privileges = new UserPrivilegesFlag { Flag = 5, IsAdmin = true },
            };

            // Generated messages compare field by field, so equality after parsing means every set
            // field survived the trip.
            Assert.Equal(position, Position.Parser.ParseFrom(position.ToByteArray()));
            Assert.Equal(fired, WeaponFired.Parser.ParseFrom(fired.ToByteArray()));
            Assert.Equal(launch, LaunchRequest.Parser.ParseFrom(launch.ToByteArray()));
            // Unpack<StringValue> works only if the packed type and value inside Any came through
            // intact.
            Assert.Equal("harbour", LaunchRequest.Parser.ParseFrom(launch.ToByteArray()).Args["scene"].Unpack<StringValue>().Value);
            Assert.Equal(user, UserStatus.Parser.ParseFrom(user.ToByteArray()));
            // The first-commit descriptor of AbsUnityRoomServiceMessages.proto links to the
            // re-authored AbsCore.proto.
            Assert.Equal("AbsCore.proto", AbsUnityRoomServiceMessagesReflection.Descriptor.Dependencies[0].Name);
            // Same checks reference identity: the field's message type must be the very descriptor
            // of PlatformStatus.
            Assert.Same(PlatformStatus.Descriptor, UserStatus.Descriptor.FindFieldByName("Platform").MessageType);
        }

        [Fact]
        public void TruncatedBytesAreRejected()
        {
            var bytes = new Position { Latitude = 47.3769, Longitude = 8.5417 }.ToByteArray();

            // Dropping the last 3 bytes leaves the final field incomplete, so parsing throws
            // instead of returning a partial message.
            Assert.Throws<InvalidProtocolBufferException>(() => Position.Parser.ParseFrom(bytes[..^3]));
        }
    }
}
