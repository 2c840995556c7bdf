namespace CalriNia.Space.Licensing.Reprise
{
    /// <summary>
    /// Outcome of a release. A missing FailedSpaceLicense means the release went through.
    /// </summary>
    public class ReleaseResult
    {
        /// <summary>
        /// Gets the result of a release license operation.
        /// Can be true if no License exists, otherwise false if License is in FailedState
        /// </summary>
        public bool IsReleased
        {
            get
            {
                // No failed license, or one without a state, counts as released.
                if (FailedSpaceLicense == null || FailedState == null)
                {
                    return true;
                }
                // Key 0 is the same value as LicensingConstants.RLM_SUCCESS.
                return FailedState.Key == 0;
            }
        }

        /// <summary>
        /// Gets what caused the failure in case the release failes.
        /// Null if everything went through fine
        /// </summary>
        public LicenseState FailedState
        {
            get
            {
                if (FailedSpaceLicense == null || FailedSpaceLicense.LicenseState == null)
                {
                    return null;
                }
                return FailedSpaceLicense.LicenseState;
            }
        }

        public SpaceLicense FailedSpaceLicense;

        public override string ToString()
        {
            if (IsReleased)
            {
                return "Release ok.";
            }

            return $"{FailedState}";
        }
    }
}
