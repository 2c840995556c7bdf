namespace _Absorber.Infrastructure.Devices.Converters
{
    /// <summary>
    /// Collection of ENUM values that represent known vehical sensor types.<br/>
    /// Explicit ints are given to support save data (protobuf).
    /// </summary>
    public enum DeviceSensor
    {
        /// <summary>
        /// The numbers persist in protobuf save data; keep existing values and append new sensor
        /// types only.
        /// </summary>
        Other       = 0,
        Quadrotor   = 1,
        Plane       = 2,
        Rover       = 3,
        Phone       = 4,
        Humanoid    = 5,
        IPCam       = 6
    }
}
