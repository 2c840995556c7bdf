// Stand-in for Photon.Realtime.RegionHandler (Photon Realtime): the list of cloud regions (none are reachable here).
using System.Collections.Generic;

namespace Photon.Realtime
{
    public class RegionHandler
    {
        public List<string> EnabledRegions { get; } = new List<string>();

        public string SummaryToCache => string.Empty;
    }
}
