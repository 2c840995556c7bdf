/*
 * Positional record struct that carries a device's platform status over the network.
 * INetworkSerializeByMemcpy makes Netcode copy it as raw bytes, which works because every field is
 * unmanaged: the IP is a fixed 32-byte string rather than a managed string.
 */
using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Core.User
{
    public record struct NetworkedPlatformStatus : INetworkSerializeByMemcpy
    {
        public NetworkedPlatformStatus(int Type, FixedString32Bytes IP, uint RssiPercentage, uint BatteryPercentage,
            bool IsCharging, bool IsRecording)
        {
            this.Type = Type;
            this.IP = IP;
            this.RssiPercentage = RssiPercentage;
            this.BatteryPercentage = BatteryPercentage;
            this.IsCharging = IsCharging;
            this.IsRecording = IsRecording;
        }

        public int Type { get; set; }
        public FixedString32Bytes IP { get; set; }
        public uint RssiPercentage { get; set; }
        public uint BatteryPercentage { get; set; }
        public bool IsCharging { get; set; }
        public bool IsRecording { get; set; }

        /// <summary>
        /// Unpacks all six values in constructor order, as in var (type, ip, rssi, battery,
        /// charging, recording) = status.
        /// </summary>
        public readonly void Deconstruct(out int Type, out FixedString32Bytes IP, out uint RssiPercentage,
            out uint BatteryPercentage, out bool IsCharging, out bool IsRecording)
        {
            Type = this.Type;
            IP = this.IP;
            RssiPercentage = this.RssiPercentage;
            BatteryPercentage = this.BatteryPercentage;
            IsCharging = this.IsCharging;
            IsRecording = this.IsRecording;
        }
    }
}
