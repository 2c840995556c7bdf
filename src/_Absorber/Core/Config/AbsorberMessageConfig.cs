namespace _Absorber.Core.Config
{
    /// <summary>
    /// This is a central repo of endpoints used by the system
    /// </summary>
    public static class AbsorberMessageConfig
    {
        public const string TopicKey = @"topic";

        public const string EndPointKey = @"endpoint";

        public const string RouteKey = @"route";

        public const string DeviceIDKey = "deviceId";

        public const string DeviceModelKey = "deviceModel";
    }
}
