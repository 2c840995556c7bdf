/*
 * Presents the MetadataModel's selection to the UI: flags for enabled, present and pending
 * metadata, a display name, and a list of property entries sorted with favorites first, then by
 * name. Zenject injects the model into Initialize, which resets the asset and takes the manager
 * from the model. It copies the model's enabled flag and status, subscribes to the model and the
 * manager's favorite events, and builds the favorite commands. Model property changes update the
 * flags. UpdateView then rebuilds the name and list, but only while IsMetadataUiActive is true.
 * The model's Deinitialized event tears everything down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Services.MetadataProviderService;
using JetBrains.Annotations;
using Peppermint.DataBinding;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;
using ICommand = Peppermint.DataBinding.ICommand;

namespace CalriNia.ARES.Systems.Metadata.DataBinding
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/Metadata ViewModel")]
    public class MetadataViewModel : SerializedViewModelBase
    {
        /// <summary>
        /// Character limit handed to each BindableMetadataPropertyEntry.
        /// </summary>
        private const int DISPLAYED_CHARACTER_LIMIT = 255;
        /// <summary>
        /// Static, so every instance uses the manager stored by the latest Initialize call.
        /// </summary>
        private static MetadataManager _metadataManager;

        [SerializeField]
        private MetadataModel _metadataModel;
        [SerializeField]
        private BindableMetadataPropertyEntry _selectedMetadataPropertyEntry;

        /// <summary>
        /// Created by AttachDataBinding and nulled by DetachDataBinding through the fields, so no
        /// change notification is raised for either.
        /// </summary>
        private ICommand _setMetadataPropertyAsFavoriteCommand;
        private ICommand _unsetMetadataPropertyAsFavoriteCommand;

        private bool _areMetadataEnabled = true;
        private bool _hasMetadata;
        private bool _hasPendingMetadata;
        private bool _isMetadataUiActive;
        private string _metadataObjectName;
        private MetadataSelectionStatus _currentSelectionStatus;

        /// <summary>
        /// Replaced by a new list on every rebuild or resort rather than edited in place.
        /// </summary>
        private ObservableList<BindableMetadataPropertyEntry> _currentMetadataProperties
            = new ObservableList<BindableMetadataPropertyEntry>();
        private LocalizedString _noObjectSelectedString;
        private LocalizedString _noMetadataAvailableString;
        private LocalizedString _metadataDisabledString;

        [OdinSerialize]
        public bool AreMetadataEnabled
        {
            get => _areMetadataEnabled;
            private set
            {
                if (value == _areMetadataEnabled)
                    return;

                SetProperty(ref _areMetadataEnabled, value);
            }
        }

        [OdinSerialize]
        public bool HasMetadata
        {
            get => _hasMetadata;
            private set
            {
                if (value == _hasMetadata) return;
                SetProperty(ref _hasMetadata, value);
            }
        }

        [OdinSerialize]
        public bool HasPendingMetadata
        {
            get => _hasPendingMetadata;
            private set
            {
                if (value == _hasPendingMetadata) return;
                SetProperty(ref _hasPendingMetadata, value);
            }
        }

        /// <summary>
        /// The only flag with a public setter; any change of it runs UpdateView through
        /// OnNotifyPropertyChanged, which does nothing while the flag is false.
        /// </summary>
        [OdinSerialize]
        public bool IsMetadataUiActive
        {
            get => _isMetadataUiActive;
            set
            {
                if (value == _isMetadataUiActive) return;
                SetProperty(ref _isMetadataUiActive, value);
            }
        }

        [OdinSerialize]
        public string MetadataObjectName
        {
            get => _metadataObjectName;
            private set
            {
                if (value == _metadataObjectName) return;
                SetProperty(ref _metadataObjectName, value);
            }
        }

        [OdinSerialize]
        public MetadataSelectionStatus CurrentSelectionStatus
        {
            get => _currentSelectionStatus;
            private set
            {
                if (value == _currentSelectionStatus) return;
                SetProperty(ref _currentSelectionStatus, value);
            }
        }

        /// <summary>
        /// Not assigned anywhere in this class; while null, the ?. calls below yield a null display
        /// name.
        /// </summary>
        [OdinSerialize]
        public LocalizedString NoObjectSelectedString
        {
            get => _noObjectSelectedString;
            private set
            {
                if (value == _noObjectSelectedString) return;
                SetProperty(ref _noObjectSelectedString, value);
            }
        }

        [OdinSerialize]
        public LocalizedString NoMetadataAvailableString
        {
            get => _noMetadataAvailableString;
            private set
            {
                if (value == _noMetadataAvailableString) return;
                SetProperty(ref _noMetadataAvailableString, value);
            }
        }

        [OdinSerialize]
        public LocalizedString MetadataDisabledString
        {
            get => _metadataDisabledString;
            private set
            {
                if (value == _metadataDisabledString) return;
                SetProperty(ref _metadataDisabledString, value);
            }
        }

        /// <summary>
        /// Unlike the flag properties, this setter has no equality check before SetProperty.
        /// </summary>
        public ObservableList<BindableMetadataPropertyEntry> CurrentMetadataPropertyEntries
        {
            get => _currentMetadataProperties;
            set => SetProperty(ref _currentMetadataProperties, value);
        }

        public BindableMetadataPropertyEntry SelectedMetadataPropertyEntry
        {
            get => _selectedMetadataPropertyEntry;
            set => SetProperty(ref _selectedMetadataPropertyEntry, value);
        }

        public ICommand SetMetadataPropertyEntryAsFavoriteCommand
        {
            get => _setMetadataPropertyAsFavoriteCommand;
            set => SetProperty(ref _setMetadataPropertyAsFavoriteCommand, value);
        }
        
        public ICommand UnsetMetadataPropertyEntryAsFavoriteCommand
        {
            get => _unsetMetadataPropertyAsFavoriteCommand;
            set => SetProperty(ref _unsetMetadataPropertyAsFavoriteCommand, value);
        }

        [Inject]
        private void Initialize(MetadataModel metadataModel, MetadataManager metadataManager)
        {
            ResetScriptableObjectValues();

            _metadataModel = metadataModel;
            // Taken from the model, so the model must already hold its manager when this runs.
            _metadataManager = metadataModel.MetadataManager;
            // Written to the field directly, so this initial name raises no change notification.
            _metadataObjectName = AreMetadataEnabled ? _noObjectSelectedString?.GetLocalizedString() : _metadataDisabledString?.GetLocalizedString();
            // Syncs the view model with the model's current state, which may have changed before
            // this injection.
            if (_metadataModel.AreMetadataEnabled != AreMetadataEnabled)
                AreMetadataEnabled = _metadataModel.AreMetadataEnabled;
            if (_metadataModel.SelectionStatus != CurrentSelectionStatus)
                CurrentSelectionStatus = _metadataModel.SelectionStatus;

            // Subscriptions come before the commands; Deinitialize undoes both in the same order.
            SubscribeEvents();
            AttachDataBinding();
        }

        /// <summary>
        /// The model raises this from its own reset, including when it is initialized again, so the
        /// view model then tears itself down.
        /// </summary>
        private void MetadataModel_Deinitialized()
        {
            Deinitialize();
        }

        /// <summary>
        /// Unsubscribes and drops the commands before resetting, so the reset's notifications no
        /// longer reach this instance's handlers.
        /// </summary>
        private void Deinitialize()
        {
            UnsubscribeEvents();
            DetachDataBinding();

            ResetScriptableObjectValues();
        }

        private void SubscribeEvents()
        {
            _metadataModel.Deinitialized += MetadataModel_Deinitialized;
            _metadataModel.PropertyChanged += MetadataModel_PropertyChanged;
            _metadataManager.FavoriteAdded += MetadataManager_FavoriteAdded;
            _metadataManager.FavoriteRemoved += MetadataManager_FavoriteRemoved;
        }

        /// <summary>
        /// Null checks let this run even if Initialize never completed.
        /// </summary>
        private void UnsubscribeEvents()
        {
            if (_metadataManager != null)
            {
                _metadataManager.FavoriteAdded -= MetadataManager_FavoriteAdded;
                _metadataManager.FavoriteRemoved -= MetadataManager_FavoriteRemoved;
            }

            if (_metadataModel != null)
            {
                _metadataModel.PropertyChanged -= MetadataModel_PropertyChanged;
                _metadataModel.Deinitialized -= MetadataModel_Deinitialized;
            }
        }

        /// <summary>
        /// Task.Yield returns control to the manager's call that raised the event. The list is
        /// resorted in a later continuation, using the entries' updated IsFavorite values.
        /// </summary>
        private async void MetadataManager_FavoriteRemoved(MetadataProperty metadataProperty)
        {
            await Task.Yield();
            CurrentMetadataPropertyEntries = SortObservableListByFavoritesAndNames(CurrentMetadataPropertyEntries);
        }
        private async void MetadataManager_FavoriteAdded(MetadataProperty metadataProperty)
        {
            await Task.Yield();
            CurrentMetadataPropertyEntries = SortObservableListByFavoritesAndNames(CurrentMetadataPropertyEntries);
        }

        private void AttachDataBinding()
        {
            _setMetadataPropertyAsFavoriteCommand =
                new DelegateCommand(SetMetadataPropertyAsFavoriteCommand_Execute, SetMetadataPropertyAsFavoriteCommand_CanExecute);
            _unsetMetadataPropertyAsFavoriteCommand = 
                new DelegateCommand(UnsetMetadataPropertyAsFavoriteCommand_Execute, UnsetMetadataPropertyAsFavoriteCommand_CanExecute);
        }

        private void DetachDataBinding()
        {
            _setMetadataPropertyAsFavoriteCommand = null;
            _unsetMetadataPropertyAsFavoriteCommand = null;
        }

        /// <summary>
        /// Checks for an IsMetadataUiActive change before the base class forwards the notification.
        /// </summary>
        protected override void OnNotifyPropertyChanged(string propertyName)
        {
            UpdateViewOnUiBeingEnabled(propertyName);
            base.OnNotifyPropertyChanged(propertyName);
        }

        private void UpdateViewOnUiBeingEnabled(string propertyName)
        {
            if (propertyName == nameof(IsMetadataUiActive))
                UpdateView();
        }

        /// <summary>
        /// Translates model notifications into this view model's flags. HasPendingMetadata is set
        /// only from the status case, so HasMetadata uses whatever pending value was last derived.
        /// </summary>
        private void MetadataModel_PropertyChanged(object sender, string property)
        {
            var metadataModel = sender as MetadataModel;
            switch (property)
            {
                case nameof(MetadataModel.AreMetadataEnabled):
                    AreMetadataEnabled = metadataModel.AreMetadataEnabled;
                    break;
                case nameof(MetadataModel.SelectionStatus):
                    CurrentSelectionStatus = metadataModel.SelectionStatus;
                    // Derived before UpdateView, since GetMetadataProperties clears the list while
                    // metadata are pending.
                    HasPendingMetadata = CurrentSelectionStatus == MetadataSelectionStatus.PendingMetadata;
                    UpdateView();
                    break;
                case nameof(MetadataModel.SelectionMetadataImportState):
                    // Example: not pending and properties with a non-empty Id give true; pending,
                    // null properties or a Guid.Empty Id give false.
                    HasMetadata = HasPendingMetadata == false && metadataModel.SelectedMetadataProperties != null
                                                              && metadataModel.SelectedMetadataProperties.Id != Guid.Empty;
                    UpdateView();
                    break;
                case nameof(MetadataModel.SelectedMetadataProperties):
                    HasMetadata = HasPendingMetadata == false && metadataModel.SelectedMetadataProperties != null
                                                              && metadataModel.SelectedMetadataProperties.Id != Guid.Empty;
                    UpdateView();
                    break;
                default:
                    break;
            }
        }

        private void UpdateView()
        {
            // Skipping work while the UI is hidden; the next activation rebuilds everything from
            // the model.
            if (IsMetadataUiActive == false) return;

            RefreshDisplayName(CurrentSelectionStatus);
            GetMetadataProperties(_metadataModel.SelectedMetadataProperties);
        }

        /// <summary>
        /// The two metadata statuses show the tree element's ModelName, so SelectedTreeElement must
        /// be set for them; any other status value throws.
        /// </summary>
        private void RefreshDisplayName(MetadataSelectionStatus currentSelectionStatus)
        {
            MetadataObjectName = currentSelectionStatus switch
            {
                MetadataSelectionStatus.NoSelection => _noObjectSelectedString?.GetLocalizedString(),
                MetadataSelectionStatus.NoMetadata => _noMetadataAvailableString?.GetLocalizedString(),
                MetadataSelectionStatus.MetadataDisabled => _metadataDisabledString?.GetLocalizedString(),
                MetadataSelectionStatus.PendingMetadata => _metadataModel.SelectedTreeElement.ModelName,
                MetadataSelectionStatus.Metadata => _metadataModel.SelectedTreeElement.ModelName,
                _ => throw new ArgumentOutOfRangeException()
            };
        }

        private void GetMetadataProperties(MetadataProperties currentMetadataProperties)
        {
            // Without usable metadata, or while pending, the list becomes a fresh empty list.
            if (HasMetadata == false || HasPendingMetadata)
            {
                CurrentMetadataPropertyEntries = new ObservableList<BindableMetadataPropertyEntry>();
                return;
            }

            var unsortedObservableList = GetCurrentMetadataPropertyEntries(currentMetadataProperties);
            CurrentMetadataPropertyEntries = SortObservableListByFavoritesAndNames(unsortedObservableList);
        }

        private ObservableList<BindableMetadataPropertyEntry>
            GetCurrentMetadataPropertyEntries(MetadataProperties metadataProperties)
        {
            // An absent or empty property dictionary yields an empty list.
            if (metadataProperties.Properties == null || metadataProperties.Properties.Count == 0)
                return new ObservableList<BindableMetadataPropertyEntry>();
                
            List<MetadataProperty> metadataEntriesList = metadataProperties.Properties.Values.ToList();
            ObservableList<BindableMetadataPropertyEntry> observableMetadataEntries
                = new ObservableList<BindableMetadataPropertyEntry>();
            observableMetadataEntries.AddRange(metadataEntriesList.ConvertAll(Converter_PropertyToBindableEntry));

            return observableMetadataEntries;
        }

        /// <summary>
        /// Each entry gets its own favorite commands that capture its property, so they work
        /// without a selected entry.
        /// </summary>
        private BindableMetadataPropertyEntry Converter_PropertyToBindableEntry(MetadataProperty metadataProperty)
        {
            return new BindableMetadataPropertyEntry(
                metadataProperty,
                new DelegateCommand(() => { SetMetadataPropertyAsFavorite(metadataProperty); }),
                new DelegateCommand(() => { UnsetMetadataPropertyAsFavorite(metadataProperty); }),
                DISPLAYED_CHARACTER_LIMIT
            );
        }

        /// <summary>
        /// OrderByDescending on a bool puts favorites (true) first, and ThenBy orders each group by
        /// Name. An empty list is returned as the same instance.
        /// </summary>
        private ObservableList<BindableMetadataPropertyEntry>
            SortObservableListByFavoritesAndNames(ObservableList<BindableMetadataPropertyEntry> observableList)
        {
            if (observableList.Count == 0)
                return observableList;

            ObservableList<BindableMetadataPropertyEntry> sortedObservableMetadataEntries
                = new ObservableList<BindableMetadataPropertyEntry>();
                
            sortedObservableMetadataEntries.AddRange(observableList.OrderByDescending((entry) => entry.IsFavorite).ThenBy(entry => entry.Name));
            return sortedObservableMetadataEntries;
        }

        /// <summary>
        /// Both entry-independent commands require metadata and a selected entry; the Execute
        /// methods rely on this and read SelectedMetadataPropertyEntry without a null check.
        /// </summary>
        private bool UnsetMetadataPropertyAsFavoriteCommand_CanExecute()
        {
            return HasMetadata && SelectedMetadataPropertyEntry != null;
        }

        private void UnsetMetadataPropertyAsFavoriteCommand_Execute()
        {
            UnsetMetadataPropertyAsFavorite(SelectedMetadataPropertyEntry.MetadataProperty);
        }

        private bool SetMetadataPropertyAsFavoriteCommand_CanExecute()
        {
            return HasMetadata && SelectedMetadataPropertyEntry != null;
        }

        private void SetMetadataPropertyAsFavoriteCommand_Execute()
        {
            SetMetadataPropertyAsFavorite(SelectedMetadataPropertyEntry.MetadataProperty);
        }

        /// <summary>
        /// Forwards to the static manager; if the manager raises FavoriteAdded, the handler above
        /// resorts the list.
        /// </summary>
        private void SetMetadataPropertyAsFavorite(MetadataProperty metadataProperty)
        {
            _metadataManager.SetMetadataPropertyAsFavorite(metadataProperty);
        }

        /// <summary>
        /// Counterpart of the method above; a FavoriteRemoved event from the manager triggers the
        /// same resort.
        /// </summary>
        private void UnsetMetadataPropertyAsFavorite(MetadataProperty metadataProperty)
        {
            _metadataManager.UnsetMetadataPropertyAsFavorite(metadataProperty);
        }
    }
}
