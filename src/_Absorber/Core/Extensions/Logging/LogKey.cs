namespace _Absorber.Core.Extensions.Logging
{
    /// <summary>
    /// Category names for [AbsLog] classes that log under a shared key rather than their own name.
    /// </summary>
    public static class LogKey
    {
        public const string Maps = "Maps";
    }
}
