/*
 * Represents one checkout of the product license through a RepriseLicenseManager. Checkout calls
 * rlm_checkout on the manager's handle and refreshes LicenseState. On success it reads options,
 * server, host id and expiry from the license handle and classifies the license as node-locked,
 * roaming or floating. Checkin releases that handle and SendServerHeartBeat checks its health.
 * Create gives each instance an id from a static counter, and equality and hashing use only that
 * id. LicenseManager must be set before checkout, because the handle and the model are reached
 * through it.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.Space.Licensing.Reprise
{
    public class SpaceLicense : IEquatable<SpaceLicense>
    {
        public IntPtr LicHandle
        {
            get => _licenseHandle;
            set => _licenseHandle = value;
        }

        /// <summary>
        /// Throws if LicenseManager is unset, while RlmHandle returns zero in that case.
        /// </summary>
        private LicensingModel _licensingModel => LicenseManager.Model;

        public RepriseLicenseManager LicenseManager;

        private IntPtr _licenseHandle;
        private IntPtr _tempHandle;

        /// <summary>
        /// Number of seats requested in each checkout.
        /// </summary>
        private const int LIC_COUNT = 1;

        public const string ROAMING_ENABLED_LICENSE = "<#use this as third parameter of init to enable roaming of licenses \r\nLICENSE calrinia rlm_roam 1.0 permanent uncounted hostid=ANY \r\n_ck=<CHECKSUM> sig=\"<SIGNATURE>\">";

        public const int MAXIMUM_ROAMING_DAYS = 13;
        /// <summary>
        /// Display format for the expiry dates that ToDateString produces.
        /// </summary>
        public static readonly string DateDisplayFormat = "dd/MMM/yyyy";
        public static readonly string SpaceProductName = "calriniaspace";

        public IntPtr RlmHandle {
            get
            {
                // Without a manager, a checkout runs against a zero handle.
                if (LicenseManager == null)
                {
                    return IntPtr.Zero;
                }

                return LicenseManager.RlmHandle;
            }
        }

        public bool IsValid {
            get
            {
                if (LicenseState == null)
                {
                    return false;
                }

                return LicenseState.IsCheckoutSuccess;
            }
        }

        public LicenseStatus LicenseStatus
        {
            get
            {
                if (IsValid)
                {
                    return LicenseStatus.Full;
                }

                return LicenseStatus.Demo;
            }
        }

        public LicenseType LicenseType;

        public LicenseState LicenseState { get; private set; }

        public string Options { get; private set; }
        public string HostId { get; private set; }
        public string ServerName { get; set; }

        [FormerlySerializedAs("ExpirationDate")]
        public string ExpirationDateTotal;

        [FormerlySerializedAs("LocalExpirationDate")]
        public string ExpirationDateLocal;

        public bool IsFloatingLicense => LicenseType == LicenseType.Floating;

        public bool IsRoamingLicense => LicenseType == LicenseType.Roaming;

        public bool IsNodeLockedLicense => LicenseType == LicenseType.NodeLocked;

        /// <summary>
        /// True when the last state code equals the roam-expiry code (-32).
        /// </summary>
        public bool IsExpiring => LicenseState.Key == LicensingConstants.RLM_LICENSE_EXPIRES_BEFORE_ROAM_EXPIRES;

        /// <summary>
        /// Create increments this before assigning it, so the first license gets id 1.
        /// </summary>
        private static int _instanceId = 0;

        /// <summary>
        /// int.MinValue stays only on an object whose id Create did not assign.
        /// </summary>
        private int _id = int.MinValue;
        public int Id => _id;

        private SpaceLicense()
        {
            LicenseState = new LicenseState(this);
        }

        public static SpaceLicense Create()
        {
            var lic = new SpaceLicense
            {
                _id = ++_instanceId
            };

            return lic;
        }

        public void Checkout()
        {
            // Requests LIC_COUNT seats of the product at version 1.0; the returned handle is used
            // later by Checkin, the heartbeat and the data reads.
            _licenseHandle = RLM.rlm_checkout(RlmHandle, SpaceProductName, "1.0", LIC_COUNT);

            // The state is refreshed even when the checkout failed, so IsValid reflects this
            // checkout.
            UpdateLicenseState();
        }

        public void Checkin()
        {
            Debug.Log("[RLM Licensing] Checking-in license...");
            RLM.rlm_checkin(_licenseHandle);
            Debug.Log("[RLM Licensing] License checked in.");
        }

        public void UpdateLicenseState()
        {
            LicenseState.Update();

            if (IsValid)
            {
                // License data is read only after a successful checkout, so a failed license keeps
                // its previous options, host id and type.
                UpdateLicenseData();
            }
        }

        private void UpdateLicenseData()
        {
            var optionsPtr = RLM.rlm_license_options(_licenseHandle);
            var options = ToString(optionsPtr);
            Options = options;

            var server = RLM.rlm_license_server(_licenseHandle);
            ServerName = ToString(server);

            var hostIdPtr = RLM.rlm_license_hostid(_licenseHandle);
            var hostId = ToString(hostIdPtr);
            // Reset to empty first so that AddLicenseType sees no host id when the native call
            // returns none.
            HostId = "";
            if (!string.IsNullOrEmpty(hostId))
            {
                HostId = hostId;
            }

            // Must run after HostId and ServerName are set, because AddLicenseType reads both.
            AddLicenseType();

            var productPtr = RLM.rlm_license_product(_licenseHandle);
            var product = ToString(productPtr);
            // Without a product name the expiry is not read, and ExpirationDateTotal keeps its
            // previous value.
            if (string.IsNullOrEmpty(product))
            {
                Debug.LogWarning("[RLM Licensing] No product license available.");
                return;
            }
            
            var expPtr = RLM.rlm_license_exp(_licenseHandle);
            var exp = ToString(expPtr);
            ExpirationDateTotal = ToDateString(exp);
        }

        private void AddLicenseType()
        {
            // Any host id makes the license node-locked, and a missing server name is shown as
            // local.
            if (!string.IsNullOrEmpty(HostId))
            {
                LicenseType = LicenseType.NodeLocked;
                Debug.Log("[RLM Licensing] License Type: node-locked");

                if (string.IsNullOrEmpty(ServerName))
                {
                    ServerName = "local";
                }
                return;
            }

            var isLicenseRoaming = RLM.rlm_license_roaming(_licenseHandle);
            var licType = isLicenseRoaming > 0 ? LicenseType.Roaming : LicenseType.Floating;
            // A floating checkout counts as roaming when the model allows roaming, and the model
            // is marked as being on its first roaming checkout; for example, rlm_license_roaming
            // returning 0 with roaming allowed gives Roaming.
            if (licType == LicenseType.Floating && _licensingModel.IsRoamingAllowed)
            {
                licType = LicenseType.Roaming;
                _licensingModel.IsFirstRoamingCheckout = true;
            }

            LicenseType = licType;
        }

        private string ToDateString(string dateString)
        {
            var expirationDate = "";
            if (string.IsNullOrEmpty(dateString))
            {
                return expirationDate;  // Demo
            }

            // The permanent marker maps to a fixed far-off display date instead of being parsed.
            if (dateString == LicensingConstants.PERMANENT_LIC)
            {
                var foreverDate = new DateTime(2030, 12, 30);
                expirationDate = foreverDate.ToString(DateDisplayFormat);
                return expirationDate;
            }

            try
            {
                // A parsed date keeps its day and gets a fixed time of day, and only the day part
                // appears in the dd/MMM/yyyy output. A failed parse or an exception returns an
                // empty string.
                if (LicensingModel.TryParseToDate(dateString, out var expDate))
                {
                    // Same day license should be valid the rest of the day. 
                    expDate = expDate
                        .Date
                        .AddHours(11)
                        .AddMinutes(59)
                        .AddSeconds(59);

                    expirationDate = expDate.ToString(DateDisplayFormat);
                }
            }
            catch (Exception)
            {
                // Ignored
            }
            return expirationDate;
        }

        /// <summary>
        /// Determines the licensing server is still available.
        /// </summary>
        public bool SendServerHeartBeat()
        {
            // Checks the health of this checkout's handle; any non-zero code, such as -43, returns
            // false.
            var actResult = RLM.rlm_get_attr_health(_licenseHandle);
            if (actResult == LicensingConstants.RLM_SUCCESS)
            {
                return true;
            }

            return false;
        }

        private string ToString(IntPtr intPtr)
        {
            var result = RLM.marshalToString(intPtr);
            // Null marshaled strings become empty, so the IsNullOrEmpty checks above treat both
            // cases the same way.
            if (result == null)
            {
                result = "";
            }
            return result;
        }

        public override string ToString()
        {
            return $"{LicenseType}, {LicenseState}";
        }

        public override int GetHashCode()
        {
            // The hash uses only the id, which matches Equals.
            return _id.GetHashCode();
        }

        public bool Equals(SpaceLicense other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (ReferenceEquals(other, null))
            {
                return false;
            }

            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SpaceLicense);
        }

        public static bool operator ==(SpaceLicense left, SpaceLicense right)
        {
            // Two nulls are equal, a null and a non-null are not, and a non-null left side defers
            // to the id comparison.
            if (left is null)
            {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(SpaceLicense left, SpaceLicense right)
        {
            return !(left == right);
        }
    }
}
