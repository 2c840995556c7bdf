/*
 * Shared enums and constants for the Reprise licensing layer: license kinds, host-id kinds that
 * pick an rlmutil argument, a demo/full status and RLM status codes that native return values are
 * compared with. LicenseStatus is derived from whether a checkout succeeded, and LicenseType is
 * assigned after a successful checkout from the host id and roaming data.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    public enum LicenseType
    {
        Demo,
        Floating,
        Roaming,
        NodeLocked
    }

    /// <summary>
    /// Each value maps to an rlmhostid argument in RlmHostIdProvider; BiosId has no argument of its
    /// own and falls back to uuid.
    /// </summary>
    public enum HostIdType
    {
        BiosId,
        Ip,
        DiskSerial,
        EtherMac,
        User,
        Host 
    }

    public enum LicenseStatus
    {
        Demo,
        Full
    }

    public static class LicensingConstants
    {
        // https://reprisetest.reprisesoftware.com/reprisehelp/?license_user_guide:failure_codes
        public const int RLM_SUCCESS = 0;
        /// <summary>
        /// Zero is success and the failure codes here are negative; SpaceLicense.IsExpiring
        /// compares a checkout state key with the roam-expiry code.
        /// </summary>
        public const int RLM_LICENSE_EXPIRED = -3;
        public const int RLM_CONNECTION_ERROR_TO_LIC_SERVER = -17;
        public const int RLM_SERVER_NOT_REACHABLE = -43;
        public const int RLM_LICENSE_EXPIRES_BEFORE_ROAM_EXPIRES = -32;
        public const int RLM_NO_LICENSE_FILE_FOUND = -1001;
    
        /// <summary>
        /// Expiration text compared in SpaceLicense.ToDateString, which maps it to a fixed display
        /// date instead of parsing it.
        /// </summary>
        public const string PERMANENT_LIC = "permanent";
        public const string RLM_UTILS_EXE = "rlmutil.exe";

        public const string HOST_ID_PARAM = "Hostid";
        public const string HOST_ID_UUID = "uuid";
        public const string HOST_ID_IP = "ip";
        public const string HOST_ID_DISK_SN = "disksn";
        public const string HOST_ID_ETHER = "ether";
        public const string HOST_ID_USER = "user";
        public const string HOST_ID_HOST = "host";

        public const string SAME_DAY_PRODUCT = "sameday";
        public const string SPACE_PRODUCT = "calriniaspace";

        public const string LOCAL_REPRISE_FOLDER = @"C:\ProgramData\Reprise";
        public const string LIC_FOLDER_PATH = @"localhost@5053";
        public const string DEFAULT_APP_PATH = ".";
        public const string SPACE_VERSION_MAX = "1.0";
        
        public const string LICENSE_FILE_EXTENSION = ".lic";
        public const float SERVER_PING_INTERVAL_SECS = 35.0f;
        public const float LICENSE_FOLDER_CHECK_INTERVAL_SECS = 2.0f;
    }
}
