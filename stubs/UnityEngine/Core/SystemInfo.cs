// Stand-in for Unity's UnityEngine.SystemInfo (core module): facts of this machine (OS, CPU count, memory, a stable device id); no GPU (a headless engine reports the Null device).
using System;
using System.Runtime.InteropServices;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";

        /// <summary>
        /// Settable here, read-only in Unity; made as a lowercase hex SHA-1 of machine name and
        /// user name, so each user on one machine gets a different id.
        /// </summary>
        public static string deviceUniqueIdentifier { get; set; } = MakeId();
        public static string deviceName { get; set; } = Environment.MachineName;
        public static string deviceModel { get; set; } = "PC";
        public static DeviceType deviceType { get; set; } = DeviceType.Desktop;
        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        /// <summary>
        /// Gives the process architecture name, such as X64, where Unity gives the CPU model name.
        /// </summary>
        public static string processorType => RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Fixed at 0 here; Unity reports the clock speed in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static float batteryLevel { get; set; } = -1f;
        public static BatteryStatus batteryStatus { get; set; } = BatteryStatus.Unknown;
        public static bool supportsComputeShaders => false;
        public static bool supportsInstancing => false;
        public static bool supportsAsyncGPUReadback => false;
        public static bool supportsGyroscope => false;
        public static bool supportsAccelerometer => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;
        public static bool supportsAudio => false;
        public static int supportedRenderTargetCount => 1;
        public static int maxTextureSize => 16384;
        public static int graphicsMemorySize => 0;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceVersion => "";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static GraphicsDeviceType graphicsDeviceType => Engine.Headless ? GraphicsDeviceType.Null : GraphicsDeviceType.Direct3D11;
        public static int graphicsShaderLevel => 50;
        public static bool graphicsMultiThreaded => false;
        public static bool graphicsUVStartsAtTop => false;

        public static bool SupportsTextureFormat(TextureFormat format) => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;

        static string MakeId()
        {
            using var sha = System.Security.Cryptography.SHA1.Create();
            var bytes = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.UserName));
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }
}
