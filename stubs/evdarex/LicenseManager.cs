// Stand-in for the CAD Exchanger SDK's evdarex.LicenseManager (CAD SDK licensing): activation always fails, no key is accepted.
namespace evdarex
{
    public static class LicenseManager
    {
        /// <summary>There is no licensed native SDK here, so no key activates it.</summary>
        public static bool Activate(string key) => false;
    }
}
