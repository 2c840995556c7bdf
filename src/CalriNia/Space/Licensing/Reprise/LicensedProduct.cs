/*
 * Plain data record for one licensed product. Its derived flags classify it: node-locked when
 * HostId is set, local when ServerName is empty, and on-server when there is no host id and it is
 * not local. ExpiresDays of 0 means permanent and 1 means it expires today.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    public class LicensedProduct
    {
        public string Name = "";
        public string Version = "";
        public string Expires = "";
        public string Customer = "";
        public string HostId = "";
        public string ServerName = "";
        /// <summary>
        /// The default of -1 matches neither IsPermanent nor ExpiresToday.
        /// </summary>
        public int ExpiresDays = -1;
        public string Options = "";
        public bool IsFloating = false;
        public bool IsThisRoaming = false;
        public int NumRoamAllowed = 0;
        public int NumCurrentRoamed = 0;
        
        public bool IsNodeLocked => !string.IsNullOrEmpty(HostId);
        public bool IsLocal => string.IsNullOrEmpty(ServerName);
        public bool IsOnServer => string.IsNullOrEmpty(HostId) && !IsLocal;
        public bool IsPermanent => ExpiresDays == 0;
        public bool ExpiresToday => ExpiresDays == 1;

        public override string ToString()
        {
            var hostId = HostId;
            
            // An empty or null HostId is kept as it is. Ids of six or more characters are cut to
            // five, so "ABCDEF12" shows as "ABCDE", while shorter ids stay whole.
            if (string.IsNullOrEmpty(HostId))
            {
 	            hostId = HostId;
            }
            else if (HostId.Length >= 6)
            {
 	            hostId = HostId.Substring(0, 5);
            }
            
            return
                $"N:{Name}, IsRoaming:{IsThisRoaming}, IsFloating:{IsFloating}, IsLocal:{IsLocal}, IsOnServer:{IsOnServer}, exp:{Expires}, server:{ServerName}, host:{hostId}, perm:{IsPermanent}";
        }

    }
}
