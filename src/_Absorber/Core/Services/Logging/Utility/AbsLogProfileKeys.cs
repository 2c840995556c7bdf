namespace _Absorber.Core.Services.Logging.Utility
{
    /// <summary>
    /// Category names shared by several [AbsLog] classes, so their logs can be filtered together.
    /// </summary>
    public static class AbsLogProfileKeys
    {
        public const string TerrainComparer = "TerrainComparer";
        public const string MarkerTooltips = "MarkerTooltips";
    }
}
