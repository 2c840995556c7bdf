/*
 * Reads a SpaceLicense's checkout status from RLM. Update clears the earlier state, stores the
 * rlm_license_stat result in Key, and, when the result is non-zero, loads error text through the
 * base UpdateError using this license's handle.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    public class LicenseState : BaseState
    {
        private readonly SpaceLicense _license;

        protected override nint LicenseHandle => _license.LicHandle;

        public LicenseState(SpaceLicense license) : base(license.RlmHandle)
        {
            _license = license;
        }

        /// <summary>
        /// Zero means checked out. After Reset, Key is STATE_UNKNOWN (-1000), so this is false
        /// until Update succeeds.
        /// </summary>
        public bool IsCheckoutSuccess => Key == 0;

        public void Update()
        {
            Reset();

            if (_license == null)
            {
                return;
            }

            var licStat = RLM.rlm_license_stat(LicenseHandle);

            Key = licStat;

            if (!IsCheckoutSuccess)
            {
                UpdateError();
            } 
        }


        public override string ToString()
        {
            var result = $"License State: {Key}";

            if (IsCheckoutSuccess)
            {
                result += ", Checkout Ok.";

                return result;
            }

            if (!IsCheckoutSuccess)
            {
                result += ", " + ErrorMessage;
            }

            return result;
        }
    }
}
