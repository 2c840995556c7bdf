using System;

namespace evdarex
{
    public class LicenseKey
    {
        /// <summary>
        /// Key passed to evdarex.LicenseManager.Activate by both EvdarexLoader and EvdarexExporter.
        /// </summary>
        public static String Value()
        {
            return "<EVDAREX_LICENSE_KEY>";
        }
    }
}
