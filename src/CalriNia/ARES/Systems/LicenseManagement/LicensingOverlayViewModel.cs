/*
 * Backs the licensing overlay as a ScriptableObject view model that exposes bindable flags, texts
 * and commands to the UI. Zenject's Inject call hands it the LicensingModel and LicensingService,
 * and from then on it is fully wired. Model values reach this object through one-way bindings,
 * some of them through converters that reduce the SpaceLicense to a bool or a server name. The
 * roaming setting is bound both ways and pushed back to the service when it differs from the
 * model. Several setters defer their write to Unity's main thread. Commands read the model's state
 * to decide whether checkout, release or .lic import is offered, then hand the work to the
 * service.
 */
using System.IO;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Commands;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Converters;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Space.Licensing.Reprise;
using Peppermint.DataBinding;
using SFB;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;
using BindingMode = Peppermint.DataBinding.Binding.BindingMode;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/LicensingOverlayViewModel")]
    public class LicensingOverlayViewModel : SerializedViewModelBase
    {
        /// <summary>
        /// Name of the placeholder inside the localized text that receives the maximum roaming days
        /// value.
        /// </summary>
        private const string LOCA_MAX_ROAMING_DAYS_VARIABLE_NAME = "max-roam-days";

        [SerializeField]
        private LocalizedString _successfulLicenseCopyLoca;

        private LicensingModel _licensingModel;
        private LicensingService _licensingService;
        private ICommand _checkoutLicenseCommand;
        private ICommand _releaseLicenseCommand;
        private ICommand _openLicenseFolderCommand;
        private ICommand _copyLicFileCommand;
        private ICommand _copyToClipboardCommand;
        private bool _hasValidSpaceLicense;
        private bool _isLicenseServerAlive;
        private bool _isRoamingAllowed;
        private bool _isFloating;
        private bool _isCurrentLicenseRoamed;
        private bool _isLicenseTypeChangeRequested;
        private ICanExecuteCommand _roamingToggleCanExecuteCommand;
        private string _licensingError = string.Empty;
        private string _serverName;
        private string _hostId;
        private string _latestSuccessMessage = string.Empty;
        /// <summary>
        /// Starts with the day count 13 as text, filled into the localized string under the
        /// variable name above.
        /// </summary>
        private LocalizedVariable _maximumRoamingDays = new LocalizedVariable() { VariableName = LOCA_MAX_ROAMING_DAYS_VARIABLE_NAME, Value = 13.ToString() };

        /// <summary>
        /// Reads true while no model is injected, so every CanExecute that tests this first returns
        /// false before Inject.
        /// </summary>
        public bool IsLicenseUpdating => _licensingModel?.IsLicenseUpdating ?? true;

        [OdinSerialize]
        public ICommand CheckoutLicenseCommand
        {
            get => _checkoutLicenseCommand;
            set => SetProperty(ref _checkoutLicenseCommand, value);
        }

        [OdinSerialize]
        public ICommand ReleaseLicenseCommand
        {
            get => _releaseLicenseCommand;
            set => SetProperty(ref _releaseLicenseCommand, value);
        }

        [OdinSerialize]
        public ICommand OpenLicenseFolderCommand
        {
            get => _openLicenseFolderCommand;
            set => SetProperty(ref _openLicenseFolderCommand, value);
        }

        [OdinSerialize]
        public ICommand CopyLicFileCommand
        {
            get => _copyLicFileCommand;
            set => SetProperty(ref _copyLicFileCommand, value);
        }

        [OdinSerialize]
        public ICommand CopyToClipboardCommand
        {
            get => _copyToClipboardCommand;
            set => SetProperty(ref _copyToClipboardCommand, value);
        }

        [OdinSerialize]
        public bool HasValidSpaceLicense
        {
            get => _hasValidSpaceLicense;
            // The write is deferred to the main thread, so the getter keeps returning the old
            // value until that continuation runs.
            set => SetHasValidSpaceLicenseAsync(value);
        }

        [OdinSerialize]
        public bool IsLicenseServerAlive
        {
            get => _isLicenseServerAlive;
            set => SetProperty(ref _isLicenseServerAlive, value);
        }

        [OdinSerialize]
        public bool IsRoamingAllowed
        {
            get => _isRoamingAllowed;
            set
            {
                // The service is called only when the new value differs from the model's, so a
                // value that arrives from the model through the two-way binding is not sent back
                // to the service.
                if (!(_licensingModel is null) && value != _licensingModel.IsRoamingAllowed)
                {
                    _licensingService.UpdateIsRoamingAllowedSetting(value);
                }

                SetProperty(ref _isRoamingAllowed, value);
            }
        }

        [OdinSerialize]
        public bool IsFloating
        {
            get => _isFloating;
            set => SetProperty(ref _isFloating, value);
        }

        [OdinSerialize]
        public bool IsCurrentLicenseRoamed
        {
            get => _isCurrentLicenseRoamed;
            set => SetCurrentLicenseRoamedAsync(value);
        }

        [OdinSerialize]
        public bool IsLicenseTypeChangeRequested
        {
            get => _isLicenseTypeChangeRequested;
            set => SetProperty(ref _isLicenseTypeChangeRequested, value);
        }

        [OdinSerialize]
        public ICanExecuteCommand RoamingToggleCanExecuteCommand
        {
            get => _roamingToggleCanExecuteCommand;
            set => SetProperty(ref _roamingToggleCanExecuteCommand, value);
        }

        [OdinSerialize]
        public string ServerName
        {
            get => _serverName;
            set => SetServerNameAsync(value);
        }

        [OdinSerialize]
        public string HostId
        {
            get => _hostId;
            set => SetHostIdAsync(value);
        }

        [OdinSerialize]
        public string LicensingError
        {
            get => _licensingError;
            set
            {
                // Null, empty or repeated messages are ignored, so a null model error never clears
                // a message the UI already shows.
                if (string.IsNullOrEmpty(value) || value == _licensingError)
                {
                    return;
                }

                SetProperty(ref _licensingError, value);
                // The field is emptied right after notifying, so the getter reads empty again and
                // the same error text reported later passes the equality check and is shown once
                // more.
                _licensingError = string.Empty;
            }
        }

        [OdinSerialize]
        public string LatestSuccessMessage
        {
            get => _latestSuccessMessage;
            set
            {
                if (string.IsNullOrEmpty(value) || value == _latestSuccessMessage)
                {
                    return;
                }

                SetProperty(ref _latestSuccessMessage, value);
                // Same pattern as LicensingError, so a repeated success message is announced
                // again.
                _latestSuccessMessage = string.Empty;
            }
        }

        [OdinSerialize]
        public LocalizedVariable MaximumRoamingDays
        {
            get => _maximumRoamingDays;
            set => SetProperty(ref _maximumRoamingDays, value);
        }

        /// <summary>
        /// Entry point of all wiring; until Zenject calls this, the model, service and commands are
        /// unset.
        /// </summary>
        [Inject]
        public void Inject(LicensingModel licensingModel, LicensingService licensingService)
        {
            _licensingModel = licensingModel;
            _licensingService = licensingService;
            Initialize();
        }

        public void Deinitialize()
        {
            ResetScriptableObjectValues();
        }

        private void Initialize()
        {
            // Bindings are set up before the PropertyChanged subscription, so the handler below
            // never runs before the bound properties exist.
            InitializeProperties();
            InstallCommands();
            _licensingModel.PropertyChanged += LicensingModel_PropertyChanged;
        }

        private void InitializeProperties()
        {

            SpaceBindingUtility.BindIdenticalProperties(_licensingModel, nameof(LicensingModel.IsLicenseServerAlive), this, nameof(IsLicenseServerAlive), BindingMode.OneWay);
            // Two-way, so a change made in the UI flows through the IsRoamingAllowed setter to the
            // service, and a change in the model flows back here.
            SpaceBindingUtility.BindIdenticalProperties(_licensingModel, nameof(LicensingModel.IsRoamingAllowed), this, nameof(IsRoamingAllowed), BindingMode.TwoWay);

            SpaceBindingUtility.BindIdenticalProperties(_licensingModel, nameof(LicensingModel.HostId), this, nameof(HostId), BindingMode.OneWay);
            // Model errors land in LicensingError, whose setter skips empty and repeated texts.
            SpaceBindingUtility.BindIdenticalProperties(_licensingModel, nameof(LicensingModel.LatestError), this, nameof(LicensingError), BindingMode.OneWay);
            SpaceBindingUtility.BindIdenticalProperties(_licensingModel, nameof(LicensingModel.LatestSuccessMessage), this, nameof(LatestSuccessMessage), BindingMode.OneWay);

            // All three SpaceLicense bindings go through setters that switch to the main thread
            // before storing the value.
            SpaceBindingUtility.BindPropertiesWithConversion(_licensingModel, nameof(LicensingModel.SpaceLicense), this, nameof(HasValidSpaceLicense), BindingMode.OneWay, ConverterToLicenseToIsValid);
            SpaceBindingUtility.BindPropertiesWithConversion(_licensingModel, nameof(LicensingModel.SpaceLicense), this, nameof(IsCurrentLicenseRoamed), BindingMode.OneWay, ConverterToLicenseToIsRoaming);
            SpaceBindingUtility.BindPropertiesWithConversion(_licensingModel, nameof(LicensingModel.SpaceLicense), this, nameof(ServerName), BindingMode.OneWay, new SpaceLicenseToServerNameConverter());
            // IsFloating is always the inverse of IsRoamingAllowed; setting either one from the UI
            // flips the other through this binding.
            SpaceBindingUtility.BindPropertiesWithConversion(this, nameof(IsRoamingAllowed), this, nameof(IsFloating), BindingMode.TwoWay, new InvertBoolConverter());
        }

        private void InstallCommands()
        {
            // Backing fields are assigned directly, so these assignments raise no change
            // notification.
            _checkoutLicenseCommand = new DelegateCommand(CheckoutLicenseCommand_Execute, CheckoutLicenseCommand_CanExecute);
            _releaseLicenseCommand = new DelegateCommand(ReleaseLicenseCommand_Execute, ReleaseLicenseCommand_CanExecute);
            _openLicenseFolderCommand = new DelegateCommand(OpenLicenseFolderCommand_Execute);
            _copyLicFileCommand = new DelegateCommand(CopyLicFileCommand_Execute, CopyLicFileCommand_CanExecute);
            _copyToClipboardCommand = new DelegateCommand(CopyToClipboardCommand_Execute);

            // Only a can-execute check; enables the roaming toggle while no license is held.
            _roamingToggleCanExecuteCommand = new CanExecuteDelegateCommand(RoamingToggleCommand_CanExecute);
        }

        private async void SetServerNameAsync(string value)
        {
            // Moves the field write and its notification onto Unity's main thread, whichever
            // thread raised the model change; the caller does not wait for it.
            await UniTask.SwitchToMainThread();
            SetProperty(ref _serverName, value);
        }

        private async void SetHostIdAsync(string value)
        {
            await UniTask.SwitchToMainThread();

            // An empty or null host id is shown as a dash instead of a blank field.
            if (string.IsNullOrEmpty(value))
            {
                value = "-";
            }

            SetProperty(ref _hostId, value);
        }

        private async void SetCurrentLicenseRoamedAsync(bool value)
        {
            await UniTask.SwitchToMainThread();
            SetProperty(ref _isCurrentLicenseRoamed, value);
        }

        private async void SetHasValidSpaceLicenseAsync(bool value)
        {
            await UniTask.SwitchToMainThread();
            SetProperty(ref _hasValidSpaceLicense, value);
        }

        /// <summary>
        /// Derives whether the UI should ask for a license type change; with no SpaceLicense yet
        /// the current flag is left unchanged.
        /// </summary>
        private void UpdateLicenseTypeChangeRequestedValue(bool isRoamingAllowedSetting, SpaceLicense spaceLicense)
        {
            if (spaceLicense == null)
            {
                return;
            }

            // True when the setting and the license agree: roaming allowed with a roaming license,
            // or roaming off with a floating license. For example, roaming allowed with a floating
            // license gives false here, so the request flag becomes true; a node-locked license
            // never matches either side, so the request is always true.
            bool mismatchBetweenRoamingAndFloatingSettingAndSpaceLicense = (isRoamingAllowedSetting && spaceLicense.IsRoamingLicense) || (!isRoamingAllowedSetting && spaceLicense.IsFloatingLicense);
            SetLicenseTypeRequestAsync(!mismatchBetweenRoamingAndFloatingSettingAndSpaceLicense);
        }

        private async void SetLicenseTypeRequestAsync(bool value)
        {
            await UniTask.SwitchToMainThread();
            // Goes through the property rather than the field so SetProperty sends the change
            // notification.
            IsLicenseTypeChangeRequested = value;
        }

        private void LicensingModel_PropertyChanged(object sender, string propertyName)
        {
            var licensingModel = sender as LicensingModel;

            // Only the two inputs of the license type check trigger a recomputation; all other
            // model changes are ignored here.
            if (propertyName == nameof(LicensingModel.IsRoamingAllowed) || propertyName == nameof(LicensingModel.SpaceLicense))
            {
                // The roaming setting is read from the sender, the license from the injected
                // model.
                UpdateLicenseTypeChangeRequestedValue(licensingModel.IsRoamingAllowed, _licensingModel.SpaceLicense);
            }
        }

        private object ConverterToLicenseToIsValid(object license, System.Type _)
        {
            var spaceLicense = license as SpaceLicense;
            // A null value or an object that is not a SpaceLicense converts to false.
            return spaceLicense != null && spaceLicense.IsValid;
        }

        private object ConverterToLicenseToIsRoaming(object license, System.Type _)
        {
            var spaceLicense = license as SpaceLicense;
            return spaceLicense != null && spaceLicense.IsRoamingLicense;
        }

        private bool RoamingToggleCommand_CanExecute()
        {
            // The roaming toggle stays locked while a valid license is held or the license state
            // is updating.
            return !IsLicenseUpdating && !_licensingModel.HasValidSpaceLicense;
        }

        // Three command methods copy license file, copy host id, and open license folder -----------------

        private void CopyLicFileCommand_Execute()
        {
            // Opens a non-multiselect picker filtered to .lic files, starting in the licensing
            // folder; the result arrives later in FileBrowser_LicFileSelected.
            StandaloneFileBrowser.OpenFilePanelAsync(
                "Select .LIC File",
                SceneFolderManager.LicensingFolderPath,
                "lic",
                false,
                FileBrowser_LicFileSelected
            );
        }

        private bool CopyLicFileCommand_CanExecute()
        {
            if (IsLicenseUpdating)
            {
                return false;
            }

            // Reads this view model's own HasValidSpaceLicense, which trails the model by one
            // main-thread switch, while the other commands read the model directly.
            if (HasValidSpaceLicense)
            {
                return false;
            }

            return true;
        }

        private void FileBrowser_LicFileSelected(string[] selectedFiles)
        {
            // A cancelled picker yields no files, and nothing happens.
            if (selectedFiles == null || selectedFiles.Length == 0)
            {
                return;
            }

            // only first file is relevant
            string sourcePath = selectedFiles[0];

            // If source file doesn't exist, return.
            if (!File.Exists(sourcePath))
            {
                return;
            }

            // Copying is delegated to the service; its bool result decides whether a success
            // message is shown.
            if (_licensingService.CopyLicenseFileToLicensingFolder(sourcePath))
            {
                // When no localized string is assigned this sets null, which the setter ignores,
                // so no message appears.
                LatestSuccessMessage = _successfulLicenseCopyLoca?.GetLocalizedString();
            }
        }

        private void CopyToClipboardCommand_Execute()
        {
            // Copies the displayed host id, which is a dash when the model has none.
            CalriNia.VeldeLin.Utilities.FileIOUtils.CalriNiaFileIOUtilities.CopyToClipboard(HostId);
        }

        private void OpenLicenseFolderCommand_Execute()
        {
            // Opens the same licensing folder the .lic picker starts in.
            CalriNia.VeldeLin.Utilities.FileIOUtils.CalriNiaFileIOUtilities.ShowExplorer(SceneFolderManager.LicensingFolderPath);
        }

        // Release and checkout commands ---------------------------------------------------

        private bool ReleaseLicenseCommand_CanExecute()
        {
            // Each check vetoes release; all must pass, in this order.
            if (IsLicenseUpdating)
            {
                return false;
            }

            if (!_licensingModel.IsLicenseServerAlive)
            {
                return false;
            }

            if (!_licensingModel.HasValidSpaceLicense)
            {
                return false;
            }

            // SpaceLicense is read only after the model reports a valid license, and node-locked
            // licenses can never be released.
            if (_licensingModel.SpaceLicense.IsNodeLockedLicense)
            {
                return false;
            }

            if (!_licensingModel.HasLicenseFile)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// async void, so the command returns at once and any exception from the service is not
        /// observed by the caller.
        /// </summary>
        private async void ReleaseLicenseCommand_Execute()
        {
            await _licensingService.ReleaseLicenseAsync();
        }

        private bool CheckoutLicenseCommand_CanExecute()
        {
            if (IsLicenseUpdating)
            {
                return false;
            }

            // Checkout is offered only while no valid license is held and a license file is
            // present.
            if (_licensingModel.HasValidSpaceLicense)
            {
                return false;
            }

            if (!_licensingModel.HasLicenseFile)
            {
                return false;
            }
            return true;
        }

        private async void CheckoutLicenseCommand_Execute()
        {
            // Checkout goes through the service's validation, which updates the model and, through
            // the bindings, this view model.
            await _licensingService.ValidateLicenseAsync();
        }
    }
}
