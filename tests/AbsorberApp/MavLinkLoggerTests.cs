using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using _Absorber.App.Components.Logger.MavUGUI;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.AbsorberApp
{
    // MAVLink position log: bytes from a drone or GPS receiver go through the MAVLink parser; each
    // GLOBAL_POSITION_INT packet with a valid checksum becomes a "lat,lon | alt | heading" line at
    // the top of the log text, and a corrupted packet is dropped.
    [Collection(EngineCollection.Name)]
    public class MavLinkLoggerTests
    {
        // GLOBAL_POSITION_INT payload in wire order (time, lat, lon, alt, relative alt, vx, vy, vz, heading).
        private static byte[] Payload(int lat, int lon, int altMm, ushort headingCdeg)
        {
            var p = new List<byte>();
            p.AddRange(BitConverter.GetBytes(1000u));
            p.AddRange(BitConverter.GetBytes(lat));
            p.AddRange(BitConverter.GetBytes(lon));
            p.AddRange(BitConverter.GetBytes(altMm));
            p.AddRange(BitConverter.GetBytes(0));
            p.AddRange(new byte[6]);
            p.AddRange(BitConverter.GetBytes(headingCdeg));
            return p.ToArray();
        }

        // A MAVLink 2 frame with the X.25 checksum over header and payload seeded with the
        // message's CRC extra (104 for message 33), as the MAVLink spec defines it.
        private static byte[] Frame2(byte[] payload, byte seq)
        {
            var header = new byte[] { (byte)payload.Length, 0, 0, seq, 1, 1, 33, 0, 0 };
            ushort crc = 0xFFFF;
            foreach (var b in header.Concat(payload).Append((byte)104))
            {
                byte tmp = (byte)(b ^ (byte)(crc & 0xFF));
                tmp ^= (byte)(tmp << 4);
                crc = (ushort)((crc >> 8) ^ (tmp << 8) ^ (tmp << 3) ^ (tmp >> 4));
            }

            return new byte[] { 0xFD }.Concat(header).Concat(payload)
                .Concat(new[] { (byte)(crc & 0xFF), (byte)(crc >> 8) }).ToArray();
        }

        [Fact]
        public void ValidPositionPacketsAreLoggedAndCorruptOnesDropped()
        {
            EngineThread.Run(() =>
            {
                using var scene = new TestScene();
                var go = TestScene.Inactive("MavLog");
                var text = go.AddComponent<TextMeshProUGUI>();
                var logger = go.AddComponent<MavMessageLoggerUGUI>();
                TestScene.Field(logger, "_textBox", text);
                go.SetActive(true);
                scene.Frames(1);

                var corrupt = Frame2(Payload(100000000, 200000000, 5000, 100), 1);
                corrupt[20] ^= 0xFF;
                var valid = Frame2(Payload(515000000, -1250000, 125500, 9000), 2);
                logger.RecieveMavMessage(corrupt.Concat(valid).Concat(new byte[80]).ToArray());

                var clock = Stopwatch.StartNew();
                while (string.IsNullOrEmpty(text.text) && clock.ElapsedMilliseconds < 5000)
                {
                    System.Threading.Thread.Sleep(10);
                    scene.Frames(1);
                }

                var lines = text.text.Split('\n', StringSplitOptions.RemoveEmptyEntries);
                var line = Assert.Single(lines);
                var parts = line.Split(new[] { ',', '|' }).Select(s => double.Parse(s.Trim(), CultureInfo.CurrentCulture)).ToArray();
                Assert.Equal(51.5, parts[0], 4);
                Assert.Equal(-0.125, parts[1], 4);
                Assert.Equal(125.5, parts[2], 3);
                Assert.Equal(90.0, parts[3], 3);
            });
        }
    }
}
