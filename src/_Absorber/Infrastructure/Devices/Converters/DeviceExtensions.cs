/*
 * Converts between paired protocol and application enums by member name, not by numeric value.
 */
using System;
using Absorber.Protocol;

namespace _Absorber.Infrastructure.Devices.Converters
{
    public static class DeviceExtensions
    {
        public static SensorType ToSensorType(this DeviceSensor sensor) => sensor.Convert<SensorType, DeviceSensor>();
        public static DeviceSensor ToDeviceSensor(this SensorType sensor) => sensor.Convert<DeviceSensor, SensorType>();
        public static DeviceSeverity ToDeviceSeverity(this Severity severity) => severity.Convert<DeviceSeverity, Severity>();
        public static Severity ToSeverity(this DeviceSeverity severity) => severity.Convert<Severity, DeviceSeverity>();

        private static TTo Convert<TTo, TFrom>(this TFrom type)
            where TTo : struct, Enum
            where TFrom : struct, Enum
        {
            // Parsing ignores case, so a member named Optical matches OPTICAL; a name missing from
            // the target enum makes Enum.Parse throw ArgumentException.
            return Enum.Parse<TTo>(type.ToString(), true);
        }
    }
}
