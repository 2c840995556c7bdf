/*
 * Sends remote call arguments through the binary serialization provider and back. ArgsToBytes
 * writes an object array, and BytesToArgs reads it back from a segment that covers the whole
 * buffer. The first test covers each primitive, string, DateTime and Unity value type next to its
 * array form, plus two enum values and an ISynchronizable followed by a string. The second test
 * covers TimeSpan, Color, Pose, Plane, Resolution and a Type array. Assert.Equal compares the
 * object arrays element by element and goes into the nested arrays.
 */
using System;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.Serialization;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaFramework
{
    public class BinarySerializationTests
    {
        [Fact]
        public void RemoteCallArgumentsOfEveryWrittenKindReadBackTheSame()
        {
            var provider = new BinarySerializationProvider();
            // Each value is followed by an array of the same kind, so both encodings of every kind
            // are read back. The string array includes an empty string, and the quaternion (0,
            // 0.6, 0, 0.8) has unit length because 0.36 + 0.64 = 1.
            var args = new object[]
            {
                (byte)7, new byte[] { 1, 2 }, true, new[] { true, false }, (short)-3, new short[] { -1, 2 }, (ushort)3, new ushort[] { 4 },
                -5, new[] { 5, -6 }, 6u, new uint[] { 7 }, -8L, new long[] { 9 }, 10UL, new ulong[] { 11 }, 1.5f, new[] { 2.5f }, 3.25, new[] { 4.5 },
                'x', new[] { 'y', 'z' }, "Pumpe äöü", new[] { "a", "" }, new DateTime(2026, 12, 14, 1, 2, 3), new[] { new DateTime(2000, 1, 1) },
                new Vector2(1, 2), new[] { new Vector2(3, 4) }, new Vector2Int(1, 2), new[] { new Vector2Int(3, 4) },
                new Vector3(1, 2, 3), new[] { new Vector3(4, 5, 6) }, new Vector3Int(1, 2, 3), new[] { new Vector3Int(4, 5, 6) },
                new Vector4(1, 2, 3, 4), new[] { new Vector4(5, 6, 7, 8) }, new Quaternion(0, 0.6f, 0, 0.8f), new[] { Quaternion.identity },
                new Rect(1, 2, 3, 4), new[] { new Rect(5, 6, 7, 8) }, new RectInt(1, 2, 3, 4), new[] { new RectInt(5, 6, 7, 8) },
                new Bounds(new Vector3(1, 2, 3), new Vector3(4, 5, 6)), new[] { new Bounds(Vector3.one, Vector3.one) },
                new BoundsInt(1, 2, 3, 4, 5, 6), new[] { new BoundsInt(0, 0, 0, 1, 1, 1) },
                new Ray(Vector3.one, Vector3.up), new[] { new Ray(Vector3.zero, Vector3.forward) }, new Ray2D(Vector2.one, Vector2.up), new[] { new Ray2D(Vector2.zero, Vector2.right) },
                Matrix4x4.TRS(new Vector3(1, 2, 3), Quaternion.identity, new Vector3(2, 2, 2)), new[] { Matrix4x4.identity },
                DeviceModel.HoloLens_2 | DeviceModel.WindowsPC, TypeCode.Int32,
            };

            object[] read = provider.BytesToArgs(new ArraySegment<byte>(provider.ArgsToBytes(args)));

            Assert.Equal(args, read);
            // The combined flags value must come back typed as DeviceModel, not as its underlying
            // integer.
            Assert.IsType<DeviceModel>(read[^2]);

            // An ISynchronizable travels with its type and is rebuilt as that type.
            var sync = new SynchronizableTransform { NetworkId = 42, LocalPosition = new Vector3(1, 2, 3), LocalRotation = Quaternion.identity, LocalScale = new Vector3(2, 2, 2) };
            object[] readSync = provider.BytesToArgs(new ArraySegment<byte>(provider.ArgsToBytes(new object[] { sync, "after" })));
            var back = Assert.IsType<SynchronizableTransform>(readSync[0]);
            // The tuple checks the network id, position and scale, and that MessageIDReceive reads
            // 1 once the object is rebuilt.
            Assert.Equal((42u, new Vector3(1, 2, 3), new Vector3(2, 2, 2), 1UL), (back.NetworkId, back.LocalPosition, back.LocalScale, back.MessageIDReceive));
            // The string after the object reads back intact, which shows that reading the
            // synchronizable used exactly its own bytes.
            Assert.Equal("after", readSync[1]);
        }

        [Fact]
        public void RemoteCallArgumentsOfTheTimeSpanColorPosePlaneResolutionAndTypeArrayKindsReadBackTheSame()
        {
            var provider = new BinarySerializationProvider();
            var args = new object[]
            {
                TimeSpan.FromSeconds(90), new[] { TimeSpan.FromMinutes(2) }, new Color(1, 0.5f, 0.25f, 1), new[] { new Color(0, 0, 1, 0.5f) },
                new Pose(new Vector3(1, 2, 3), Quaternion.identity), new[] { new Pose(Vector3.one, new Quaternion(0, 0.6f, 0, 0.8f)) },
                new Plane(Vector3.up, 2), new[] { new Plane(Vector3.forward, -1) },
                new Resolution { width = 1920, height = 1080, refreshRate = 60 }, new[] { new Resolution { width = 2048, height = 1080, refreshRate = 90 } },
                new[] { typeof(string), typeof(Vector3) },
            };

            object[] read = provider.BytesToArgs(new ArraySegment<byte>(provider.ArgsToBytes(args)));

            Assert.Equal(args, read);
        }
    }
}
