/*
 * Presents the license state to the UI as bindable properties, filled from a LicensingModel.
 * InitializeProperties binds model properties onto this view model. Roaming permission is bound
 * two-way and the updating flag one-way. Roaming, validity and server name are converted from the
 * model's SpaceLicense. LicenseModel_PropertyChanged handles model changes on the main thread,
 * picking the demo or full localized status text and copying the expiration dates. Several setters
 * apply their value only after switching to the main thread, and setting IsRoamingAllowed to a
 * value that differs from the model's is sent to LicensingService.
 */
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.Space.Licensing.Reprise;
using Peppermint.DataBinding;
using static Peppermint.DataBinding.Binding;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/LicensingViewModelTenDuke")]
    public class LicensingViewModel : SerializedViewModelBase
    {
        /// <summary>
        /// Name of the localized-string variable the refresh date is published under; the initial
        /// placeholder and every later RefreshDate value both use it.
        /// </summary>
        private static string LOCA_REFRESH_DATE_VARIABLE_NAME = "refresh-date";

        private bool _isLicenseUpdating;

        [SerializeField]
        private LocalizedString _licenseStatusDemoString;

        [SerializeField]
        private LocalizedString _licenseStatusFullString;

        private bool _hasValidSpaceLicense;

        private LocalizedString _licenseState;

        private string _serverName;
        /// <summary>
        /// Both dates show "-" until UpdateExpirationValues first runs.
        /// </summary>
        private string _expirationDate = "-";
        private LocalizedVariable _refreshDate = new LocalizedVariable()
        {
            VariableName = LOCA_REFRESH_DATE_VARIABLE_NAME,
            Value = "-"
        };
        private bool _isRoamingAllowed;

        private bool _isCurrentLicenseRoamed;

        [Inject]
        private LicensingService _licensingManagement;

        [OdinSerialize]
        public bool IsLicenseUpdating
        {
            get => _isLicenseUpdating;
            set => SetProperty(ref _isLicenseUpdating, value, nameof(IsLicenseUpdating));
        }

        [OdinSerialize]
        public bool HasValidSpaceLicense
        {
            get => _hasValidSpaceLicense;
            // The value is not stored at once: the async helper writes it after switching to the
            // main thread, so a read right after the set may still return the old value.
            set => SetHasValidSpaceLicenseAsync(value);
        }

        [OdinSerialize]
        public LocalizedString LicenseState
        {
            get => _licenseState;
            set => SetProperty(ref _licenseState, value, nameof(LicenseState));
        }

        [OdinSerialize]
        public string ServerName
        {
            get => _serverName;
            // Goes through SetServerNameAsync, which turns null or empty names into "-" on the
            // main thread.
            set => SetServerNameAsync(value);
        }

        [OdinSerialize]
        public string ExpirationDate
        {
            get => _expirationDate;
            set => SetProperty(ref _expirationDate, value, nameof(ExpirationDate));
        }

        [OdinSerialize]
        public LocalizedVariable RefreshDate
        {
            get => _refreshDate;
            set => SetProperty(ref _refreshDate, value, nameof(RefreshDate));
        }
        
        [OdinSerialize]
        public bool IsRoamingAllowed
        {
            get => _isRoamingAllowed;
            set
            {
                // When the two-way binding copies the model's value in, it already equals
                // _licenseModel.IsRoamingAllowed, so no update is sent to the service. Without a
                // model the value is just stored.
                if (_licenseModel != null && value != _licenseModel.IsRoamingAllowed)
                {
                    _licensingManagement.UpdateIsRoamingAllowedSetting(value);
                }

               SetProperty(ref _isRoamingAllowed, value, nameof(IsRoamingAllowed));
            }
        }

        [OdinSerialize]
        public bool IsCurrentLicenseRoamed
        {
            get => _isCurrentLicenseRoamed;
            set => SetCurrentLicenseRoamedAsync(value);
        }

        private LicensingModel _licenseModel;

        private void InitializeProperties()
        {
            // Roaming is two-way so the UI toggle and the model stay in step; every other binding
            // only flows from model to view model.
            SpaceBindingUtility.BindIdenticalProperties(_licenseModel, nameof(IsRoamingAllowed), this, nameof(IsRoamingAllowed), BindingMode.TwoWay);
            SpaceBindingUtility.BindIdenticalProperties(_licenseModel, nameof(IsLicenseUpdating), this, nameof(IsLicenseUpdating), BindingMode.OneWay);

            // Each lambda falls back to false when the model holds no SpaceLicense, so roaming and
            // validity read false without a license, while the server name converter gives "-".
            SpaceBindingUtility.BindPropertiesWithConversion(_licenseModel, nameof(LicensingModel.SpaceLicense), this, nameof(IsCurrentLicenseRoamed), BindingMode.OneWay, (license, type) => (license as SpaceLicense)?.IsRoamingLicense ?? false);
            SpaceBindingUtility.BindPropertiesWithConversion(_licenseModel, nameof(LicensingModel.SpaceLicense), this, nameof(HasValidSpaceLicense), BindingMode.OneWay, (license, type) => (license as SpaceLicense)?.IsValid ?? false);
            SpaceBindingUtility.BindPropertiesWithConversion(_licenseModel, nameof(LicensingModel.SpaceLicense), this, nameof(ServerName), BindingMode.OneWay, new SpaceLicenseToServerNameConverter());
        }

        public void Deinitialize()
        {
            ResetScriptableObjectValues();
        }

        /// <summary>
        /// Switches to the main thread before touching state; as async void it returns to the
        /// caller at once and passes no exception back.
        /// </summary>
        private async void LicenseModel_PropertyChanged(object model, string propertyName)
        {
            await UniTask.SwitchToMainThread();

            LicensingModel licensingModel = model as LicensingModel;
            switch (propertyName)
            {
                // A new license changes both the status text and the dates, so both are recomputed
                // from the model.
                case nameof(LicensingModel.SpaceLicense):
                    UpdateLicenseState();
                    UpdateExpirationValues();
                    break;
                case nameof(LicensingModel.IsLicenseUpdating):
                    IsLicenseUpdating = licensingModel.IsLicenseUpdating;
                    break;
            }
        }

        private async void SetCurrentLicenseRoamedAsync(bool value)
        {
            await UniTask.SwitchToMainThread();
            SetProperty(ref _isCurrentLicenseRoamed, value, nameof(IsCurrentLicenseRoamed));
        }

        private async void SetHasValidSpaceLicenseAsync(bool value)
        {
            await UniTask.SwitchToMainThread();
            SetProperty(ref _hasValidSpaceLicense, value, nameof(HasValidSpaceLicense));
        }

        private async void SetServerNameAsync(string value)
        {
            await UniTask.SwitchToMainThread();

            // An empty name is shown as "-", the same placeholder the converter uses when there is
            // no license.
            if (string.IsNullOrEmpty(value))
            {
                value = "-";
            }

            SetProperty(ref _serverName, value, nameof(ServerName));
        }

        private void UpdateLicenseState()
        {
            LicenseStatus licenseStatus = _licenseModel.LicenseType;
            LocalizedString newLicenseState;
            // Only LicenseStatus.Full shows the full-license text; any other status falls back to
            // the demo text.
            switch (licenseStatus)
            {
                case LicenseStatus.Full:
                    newLicenseState = _licenseStatusFullString;
                    break;
                default:
                    newLicenseState = _licenseStatusDemoString;
                    break;
            }

            LicenseState = newLicenseState;
        }

        private void UpdateExpirationValues()
        {
            // ExpirationDateLocal is wrapped in a new LocalizedVariable under the same variable
            // name, so localized strings that reference that variable pick up the new date.
            ExpirationDate = _licenseModel.ExpirationDateTotal;
            RefreshDate = new LocalizedVariable()
            {
                VariableName = LOCA_REFRESH_DATE_VARIABLE_NAME,
                Value = _licenseModel.ExpirationDateLocal
            };
        }
    }
}
