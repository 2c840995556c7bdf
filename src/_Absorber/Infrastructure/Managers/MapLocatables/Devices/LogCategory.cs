namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices
{
    /// <summary>
    /// Category names for the [AbsLog] device message handlers that log together.
    /// </summary>
    public static class LogCategory
    {
        public const string Devices = "Devices";
    }
}
