/*
 * Each test writes a struct into a Netcode buffer with RoundTrip and compares what comes back with
 * what went in. Fields must survive unchanged, or within a set number of decimal places for the
 * location. The symbol code test also checks how its digit string is read and changed, and
 * NetworkLocation also has a limit on its size in bytes.
 */
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.NatoSymbology;
using Unity.Collections;
using Unity.Netcode;
using Xunit;

namespace Tests.Absorber
{
    // Wire structs written and read back through Netcode's buffers, as NetworkVariables and RPCs
    // carry them; NetworkLocation goes through 009's compact serializers.
    public class WireStructTests
    {
        /// <summary>
        /// The writer has 256 bytes, so a value must fit in that. bytes is the length actually
        /// written. The reader copies the writer's contents and builds a new T, which is why T
        /// needs new().
        /// </summary>
        private static T RoundTrip<T>(T value, out int bytes) where T : INetworkSerializable, new()
        {
            using var writer = new FastBufferWriter(256, Allocator.Temp);
            writer.WriteNetworkSerializable(in value);
            bytes = writer.Length;
            using var reader = new FastBufferReader(writer, Allocator.Temp);
            reader.ReadNetworkSerializable(out T read);
            return read;
        }

        [Fact]
        public void SymbolIdentificationCodeKeepsItsDigits()
        {
            // The asserts expect Friend from the fourth digit "3", and entity 12 and type 11 from
            // the digits "1211" at positions 10 to 13.
            var code = new SymbolIdentificationCode("10031000001211000000");
            Assert.Equal(SymbolStandardIdentity.Friend, code.GetStandardIdentity());
            Assert.Equal(SymbolSet.LandUnit, code.GetSymbolSet());
            Assert.Equal(12, code.GetSymbolEntity());
            Assert.Equal(11, code.GetSymbolEntityType());

            // Only the identity digit changes, from 3 to 6. The other 19 digits stay as they were.
            var hostile = code.ChangeIdentity(SymbolStandardIdentity.Hostile);
            Assert.Equal("10061000001211000000", hostile.ToString());

            var read = RoundTrip(hostile, out _);
            Assert.Equal(hostile, read);
            // A four-digit string is rejected with FormatException, not padded.
            Assert.Throws<System.FormatException>(() => new SymbolIdentificationCode("1003"));
        }

        [Fact]
        public void NetworkLocationIsSentCompactly()
        {
            var location = new NetworkLocation { Latitude = 32.0853, Longitude = 34.7818, Altitude = 42.5f };
            var read = RoundTrip(location, out int bytes);

            // Two doubles and a float take 20 bytes written raw. Staying under 20 bytes therefore
            // needs a narrower encoding that is still good to 5 decimal places, about 1e-5
            // degrees.
            Assert.Equal(32.0853, read.Latitude, 5);
            Assert.Equal(34.7818, read.Longitude, 5);
            Assert.Equal(42.5f, read.Altitude, 1);
            Assert.True(bytes < 20, $"{bytes} bytes");
        }

        [Fact]
        public void DeviceMessageStructsRoundTrip()
        {
            var severity = RoundTrip(new NetworkedSeverity { severity = Severity.Critical, IsTimedOut = true }, out _);
            Assert.Equal(Severity.Critical, severity.severity);
            Assert.True(severity.IsTimedOut);

            var animation = RoundTrip(new NetworkedAnimationType { animationType = AnimationType.Prone, isMoving = true }, out _);
            Assert.Equal(AnimationType.Prone, animation.animationType);
            Assert.True(animation.isMoving);

            Assert.Equal(600, RoundTrip(new NetworkedWeaponFired { rateOfFire = 600 }, out _).rateOfFire);
        }

        [Fact]
        public void ADrawnPointKeepsItsSize()
        {
            var read = RoundTrip(new NetworkDrawnPoint { vector = new UnityEngine.Vector3(1, 2, 3), size = 2.5f }, out _);
            Assert.Equal(new UnityEngine.Vector3(1, 2, 3), read.vector);
            Assert.Equal(2.5f, read.size);
        }
    }
}
