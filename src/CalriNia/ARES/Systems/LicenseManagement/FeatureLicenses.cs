/*
 * Holds two shared read-only strings that name individual feature licenses.
 */
namespace CalriNia.ARES.Systems.LicenseManagement
{
    internal static class FeatureLicenses
    {
        public static readonly string CAD_EXCHANGER = "CadExchanger";
        public static readonly string VISIONLIB = "VisionLib";
    }
}
