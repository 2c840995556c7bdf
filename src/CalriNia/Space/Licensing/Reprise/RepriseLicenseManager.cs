/*
 * Drives the native RLM session. Initialize closes any open handle and opens a new one against
 * LicenseFolderPath, passing the roaming-enable license string when the injected LicensingModel
 * allows roaming, then stores the new status in the model. Checkouts and server product listings
 * use the handle held in the model's RlmState, so Initialize has to run before them. Roaming is
 * switched on and off through environment flags set by EnvironmentVarManager. The release methods
 * check the license in, close the handle and reset the model's license.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CalriNia.Space.Licensing.Reprise
{
    public class RepriseLicenseManager
    {
        /// <summary>
        /// Filled by Zenject injection; every state property reads through it, so the manager
        /// cannot be used until injection has happened.
        /// </summary>
        [Inject]
        private LicensingModel _licensingModel;

        public IntPtr RlmHandle => RlmState.RlmHandle;

        public RlmState RlmState => _licensingModel.RlmState;

        // Floating license or license node locked.
        public bool HasValidSpaceLicense => _licensingModel.HasValidSpaceLicense;

        // The feature license from local folder
        public bool HasValidFeatureLicense => FeatureLicenses.Count > 0;

        /// <summary>
        /// HasValidFeatureLicense only checks that this list has entries, not whether those entries
        /// are valid.
        /// </summary>
        public readonly List<SpaceLicense> FeatureLicenses = new List<SpaceLicense>();

        private readonly EnvironmentVarManager _environmentManager = new EnvironmentVarManager();

        public List<LicensedProduct> LicensesOnServer => _licensingModel.LicensesOnServer;
        public bool HasLicensesOnServer => _licensingModel.HasLicensesOnServer;

        public bool IsInitialized => RlmState.IsInitialized;

        public LicensingModel Model => _licensingModel;

        /// <summary>
        /// Passed as the first argument of rlm_init; it starts empty, so set it before calling
        /// Initialize.
        /// </summary>
        public string LicenseFolderPath = "";

        /// <summary>
        /// Connects to the license path folder in case that a connection was lost.
        /// </summary>
        public void Initialize()
        {
            try
            {
                // The old handle is closed before reconnecting so no native session is left open;
                // CloseLicenseHandle also resets RlmState.
                if (IsInitialized)
                {
                    CloseLicenseHandle();
                }

                InitializeRlm();
            }
            catch (Exception e)
            {
                // A failure in rlm_init or rlm_stat leaves the current state marked uninitialized,
                // so callers see IsInitialized as false.
                RlmState.IsInitialized = false;
                Debug.LogError(e);
            }
        }

        private void InitializeRlm()
        {
            // Null, no roaming.
            string aspect = null;

            if (_licensingModel.IsRoamingAllowed)
            {
                // A non-null third argument to rlm_init enables roaming; null keeps it off.
                aspect = SpaceLicense.ROAMING_ENABLED_LICENSE;
            }
            var handle = RLM.rlm_init(LicenseFolderPath, ".", aspect);
            UpdateRlmState(handle);
        }

        private void UpdateRlmState(IntPtr rlmHandle)
        {
            // A fresh RlmState reads rlm_stat for the new handle, and the model then replaces its
            // state, so RlmHandle and IsInitialized follow the new session.
            var newState = new RlmState(rlmHandle);
            newState.Update();

            _licensingModel.UpdateRlmState(newState);
        }

        public SpaceLicense CheckoutSpaceLicense()
        {
            // The license is bound to this manager before Checkout so it can reach the current
            // RlmHandle and the model.
            var lic = SpaceLicense.Create();
            lic.LicenseManager = this;
            lic.Checkout();
            return lic;
        }



        /// <summary>
        /// Reads all available licenses dependand on license type.
        /// </summary>
        public void ReadAvailableLicensesFromServer()
        {
            // The list is cleared first, so a read that returns nothing leaves it empty instead of
            // keeping entries from the last read.
            _licensingModel.ResetLicensesOnServer();

            var licensesOnServer = RlmWrapper.ReadLicenses(RlmHandle, SpaceLicense.SpaceProductName, "1.0");
            _licensingModel.AddLicensesOnServer(licensesOnServer);
        }

        public void ActivateRoaming(int maxRoamingDays)
        {
            string maxDays = maxRoamingDays.ToString();
            // Zero days is passed as the word today; for example, 0 gives "today" and 5 gives "5".
            if (maxRoamingDays == 0)
            {
                maxDays = "today";
            }
            
            _environmentManager.SetRoamingFlag(maxDays);
        }

        public void DeactivateRoaming()
        {
            _environmentManager.RemoveRoamingFlag();
        }

        private void ActivateReturnRoamedLicense()
        {
            _environmentManager.SetReturnRoamedLicenseFlag();
        }

        // This just happens if the feature license is installed as a node lock license on the server.
        public ReleaseResult ReleaseRoamedLicense()
        {
            var result = new ReleaseResult();

            // Reconnects and sets the return-roamed flag in the environment before the new
            // checkout below.
            Initialize();
            ActivateReturnRoamedLicense();

            var spaceLicense = CheckoutSpaceLicense();
            // The model's license takes the new handle so that the Checkin below releases this
            // checkout.
            _licensingModel.SpaceLicense.LicHandle = spaceLicense.LicHandle;
            if (spaceLicense.IsValid)
            {
                _licensingModel.SpaceLicense.Checkin();
                CloseLicenseHandle();

                ResetLicense();
            }
            else
            {
                // On failure the result holds the failed license, so IsReleased is decided by that
                // license's state key.
                result.FailedSpaceLicense = spaceLicense;
            }
            return result;
        }

        public ReleaseResult ReleaseFloatingLicense()
        {
            var result = new ReleaseResult();
            var spaceLicense = _licensingModel.SpaceLicense;
            try
            {
                // Checkin errors are only logged; the handle is still closed and the model reset,
                // and the result has no failed license, so it reports released.
                spaceLicense.Checkin();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                CloseLicenseHandle();
            }

            ResetLicense();
            return result;
        }

        private void ResetLicense()
        {
            _licensingModel.ResetLicense();
        }

        public void CloseLicenseHandle()
        {
            Debug.Log("[RLM Licensing] Closing License handle...");
            if (!IsInitialized)
            {
                Debug.Log("[RLM Licensing] License Handle not initialized. Nothing to do.");
                return;
            }

            // IsInitialized is false from here on, even if rlm_close throws, so a second call
            // returns early.
            RlmState.Reset();

            try
            {
                RLM.rlm_close(RlmHandle);
            }
            catch (Exception warning)
            {
                Debug.LogWarning($"[RLM Licensing] Closing license handle with issues. {warning}");
                return;
            }

            Debug.Log("[RLM Licensing] License handle closed.");
        }
    }
}
