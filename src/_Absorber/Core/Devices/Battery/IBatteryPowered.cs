/*
 * Marks a type that carries a settable battery status of the protocol's BatteryStatus type.
 */
using Absorber.Protocol;

namespace _Absorber.Core.Devices.Battery
{
    public interface IBatteryPowered
    {
        BatteryStatus BatteryStatus { get; set; }
    }
}
