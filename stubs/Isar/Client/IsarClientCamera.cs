// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.IsarClientCamera (streaming SDK): frames from the client device's camera; with no client connected there are none.
using System;
using CalriNia.Isar.Native;
using UnityEngine;

namespace CalriNia.Isar
{
    public class IsarClientCamera : IDisposable
    {
        [Serializable]
        public struct Metadata
        {
            public CameraIntrinsics intrinsics;
            public Matrix4x4 extrinsics;
        }

        public static readonly CameraConfiguration[] SupportedResolutions =
        {
            new CameraConfiguration(1920, 1080, 30),
            new CameraConfiguration(1280, 720, 30),
            new CameraConfiguration(640, 480, 30),
            // The head-set cameras' further modes (035's webcam handler picks index 12).
            new CameraConfiguration(2272, 1278, 30), new CameraConfiguration(2272, 1278, 15), new CameraConfiguration(1952, 1100, 30),
            new CameraConfiguration(1952, 1100, 15), new CameraConfiguration(1504, 846, 30), new CameraConfiguration(1504, 846, 15),
            new CameraConfiguration(1128, 636, 30), new CameraConfiguration(960, 540, 30), new CameraConfiguration(896, 504, 30),
            new CameraConfiguration(760, 428, 30), new CameraConfiguration(640, 360, 30), new CameraConfiguration(424, 240, 30),
        };

        public static CameraConfiguration DefaultConfiguration => SupportedResolutions[0];

        public static CameraProperties DefaultSettings => new CameraProperties { autoExposure = true, autoFocus = true };

        /// <summary>True while a streaming client sends camera frames; never here.</summary>
        public bool IsConnected => false;

        public bool Enabled { get; private set; }
        public CameraConfiguration Configuration { get; private set; } = DefaultConfiguration;
        public CameraProperties Properties { get; private set; } = DefaultSettings;

        public void Reconfigure(bool enable, CameraConfiguration configuration, CameraProperties properties)
        {
            Enabled = enable;
            Configuration = configuration;
            Properties = properties;
        }

        public bool TryAcquireLatestFrame(out IntPtr frame, out TextureFormat format, out long timestampNhs, out Metadata metadata, out int width, out int height)
        {
            frame = IntPtr.Zero;
            format = TextureFormat.RGB24;
            timestampNhs = 0;
            metadata = default;
            width = 0;
            height = 0;
            return false;
        }

        public void Dispose() => Enabled = false;
    }
}
