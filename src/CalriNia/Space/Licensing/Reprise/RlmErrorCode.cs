namespace CalriNia.Space.Licensing.Reprise
{
    /// <summary>
    /// The RLM status codes the licensing service tells apart (values from LicensingConstants).
    /// </summary>
    public static class RlmErrorCode
    {
        public const int LicenseExpired = LicensingConstants.RLM_LICENSE_EXPIRED;
        public const int ConnectionError = LicensingConstants.RLM_CONNECTION_ERROR_TO_LIC_SERVER;
        public const int LicenseExpiresBeforeRoamingPeriodEnds = LicensingConstants.RLM_LICENSE_EXPIRES_BEFORE_ROAM_EXPIRES;
        public const int ServerNotReachable = LicensingConstants.RLM_SERVER_NOT_REACHABLE;
        public const int NoLicenseFileFound = LicensingConstants.RLM_NO_LICENSE_FILE_FOUND;
    }
}
