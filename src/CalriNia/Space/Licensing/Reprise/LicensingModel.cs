/*
 * Bindable model for the licensing screens. It holds the current SpaceLicense, the RLM state, the
 * products found on the server, the host id and several flags. Most settable properties route
 * through BindableObject.SetProperty so that bindings see the change. Values derived from the
 * license fall back to Demo or "-" when no license is set.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    using System.Collections.Generic;
    using System;
    using System.Globalization;
    using Peppermint.DataBinding;
    using UnityEngine;

    public class LicensingModel : BindableObject
    {
        public const string EMPTY_VALUE_STRING = "-";

        private string _hostId;

        /// <summary>
        /// Defines if license roaming is enabled.
        /// </summary>
        private bool _isRoamingAllowed;

        public bool IsFirstRoamingCheckout;

        private bool _isLicenseUpdating = true;

        /// <summary>
        /// UpdateRlmState replaces this whole object without going through SetProperty.
        /// </summary>
        private RlmState _rlmState = new RlmState();

        private readonly List<LicensedProduct> _licensesOnServer = new List<LicensedProduct>();

        private SpaceLicense _spaceLicense;

        private string _latestError;
        private string _latestSuccessMessage;
        private bool _isLicenseServerAlive = true;

        /// <summary>
        /// Defines if licensing is updating.
        /// </summary>
        public bool IsLicenseUpdating
        {
            get => _isLicenseUpdating;
            set => SetProperty(ref _isLicenseUpdating, value);
        }

        public string HostId
        {
            get => _hostId;
            set => SetProperty(ref _hostId, value);
        }

        public RlmState RlmState => _rlmState;

        public bool IsRoamingAllowed
        {
            get => _isRoamingAllowed;
            set => SetProperty(ref _isRoamingAllowed, value);
        }

        public SpaceLicense SpaceLicense
        {
            get => _spaceLicense;
            set => SetProperty(ref _spaceLicense, value);
        }

        public string LatestError
        {
            get => _latestError;
            set
            {
                SetProperty(ref _latestError, value);
                // The field is cleared right after publishing, so the getter returns an empty
                // string afterwards. Setting "Timeout" shows "Timeout" to bindings during the set,
                // and later reads give "".
                _latestError = string.Empty;
            }
        }

        public string LatestSuccessMessage
        {
            get => _latestSuccessMessage;
            set
            {
                SetProperty(ref _latestSuccessMessage, value);
                // This is one-shot in the same way as LatestError: the getter returns empty once
                // the set completes.
                _latestSuccessMessage = string.Empty;
            }
        }

        public bool HasValidSpaceLicense =>
            _spaceLicense != null && _spaceLicense.IsValid;

        public LicenseStatus LicenseType
        {
            get
            {
                // With no license present, the product is treated as Demo.
                if (_spaceLicense == null)
                {
                    return LicenseStatus.Demo;
                }

                return _spaceLicense.LicenseStatus;
            }
        }

        public string ExpirationDateTotal =>
            _spaceLicense == null ? EMPTY_VALUE_STRING : _spaceLicense.ExpirationDateTotal;

        public string ExpirationDateLocal =>
            _spaceLicense == null ? EMPTY_VALUE_STRING : _spaceLicense.ExpirationDateLocal;

        /// <summary>
        /// Returns the live list, not a copy. Clear and AddRange on it raise no property
        /// notifications.
        /// </summary>
        public List<LicensedProduct> LicensesOnServer => _licensesOnServer;

        public bool HasLicensesOnServer => _licensesOnServer.Count > 0;

        /// <summary>
        /// These auto-properties bypass SetProperty, so changing them notifies no binding.
        /// </summary>
        public bool IsLicenseExpiring { get; set; }

        public bool IsSuccessReadMaxRoamingFromServer { get; set; }

        public bool IsLicenseServerAlive
        {
            get => _isLicenseServerAlive;
            set => SetProperty(ref _isLicenseServerAlive, value);
        }

        /// <summary>
        /// Defines, if a local license file is used instead of server.
        /// </summary>
        public bool HasLicenseFile { get; set; }

        public void UpdateLicense(SpaceLicense license)
        {
            // Assigning through the property, not the field, makes SetProperty run.
            this.SpaceLicense = license;
        }

        public void UpdateRlmState(RlmState rlmState)
        {
            _rlmState = rlmState;
        }

        public void ResetLicense()
        {
            this.SpaceLicense = null;
        }

        public void ResetLicensesOnServer()
        {
            _licensesOnServer.Clear();
        }

        public void AddLicensesOnServer(List<LicensedProduct> licenses)
        {
            // Appends without removing duplicates, so callers clear the list with
            // ResetLicensesOnServer before refilling it.
            _licensesOnServer.AddRange(licenses);
        }

        public static bool TryParseToDate(string dateString, out DateTime result)
        {
            // Parsing uses the machine's current culture, so the same numeric date string can read
            // as month-day on one machine and day-month on another. On failure it logs an error,
            // returns false and sets result to DateTime.MinValue.
            if (!DateTime.TryParse(dateString, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                Debug.LogError("Couldn't parse the license date!");
                result = DateTime.MinValue;
                return false;
            }

            return true;
        }
    }
}
