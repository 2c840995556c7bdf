namespace _Absorber.Settings.Templates
{
    /// <summary>
    /// Process exit codes the app quits with when its network session ends (1 is used for a
    /// broken start-up).
    /// </summary>
    public enum ExitCodes
    {
        TRANSPORT_FAILURE = 2,
        CLIENT_STOPPED = 3
    }
}
