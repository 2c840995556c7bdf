/*
 * Holds the metadata state of the current hierarchy selection as bindable properties, fed by the
 * MetadataManager's SelectedMetadataPropertiesChanged event. Zenject calls Initialize, which
 * resets the asset, stores the manager and subscribes. Deinitialize resets again, raises
 * Deinitialized and unsubscribes. Each selection change records the tree element. When the
 * selected Metadata's name differs from the tracked one, it moves the ImportStateChanged
 * subscription to the new Metadata, then derives SelectionStatus and the import state. Later
 * import-state changes of that Metadata update those values in place. A change of
 * AreMetadataEnabled is published through the static event and flag, and switching it off forces
 * the disabled values.
 */
using System;
using System.Linq;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MetadataProviderService;
using JetBrains.Annotations;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Metadata.DataBinding
{
    using Metadata = CalriNia.Services.MetadataProviderService.Metadata;

    [CreateAssetMenu(menuName = "DataBinding/Models/Metadata Model")]
    public class MetadataModel : SerializedModelBase
    {
        /// <summary>
        /// Raised by UpdateMetadataStatus with the new enabled flag; being static, subscribers
        /// receive it without holding a model reference.
        /// </summary>
        public static event Action<bool> MetadataEnabledStateChanged;
        /// <summary>
        /// Static copy of the last AreMetadataEnabled value handled by UpdateMetadataStatus; it
        /// stays at the bool default false until the first such change.
        /// </summary>
        public static bool AreMetadataUsable { get; private set; }

        /// <summary>
        /// Internal so MetadataViewModel.Initialize can take the manager from this model.
        /// </summary>
        internal MetadataManager MetadataManager;

        private bool _areMetadataEnabled = true;
        private MetadataSelectionStatus _selectionStatus;
        /// <summary>
        /// Cast from -1 so the starting value is not the enum's zero default.
        /// </summary>
        private MetadataImportState _selectionMetadataImportState = (MetadataImportState) (-1);
        private HierarchyTreeElement _selectedTreeElement;
        private MetadataProperties _selectedMetadataProperties;
        /// <summary>
        /// The Metadata whose ImportStateChanged event this model is subscribed to; left null when
        /// the incoming Metadata has no name or an import state not ordered below MetadataDisabled.
        /// </summary>
        private Metadata _selectedMetadata;

        public event Action Deinitialized;

        [OdinSerialize]
        public bool AreMetadataEnabled
        {
            get => _areMetadataEnabled;
            private set
            {
                // Returning early on an equal value means SetProperty, and so
                // OnNotifyPropertyChanged, runs only on a real change; the other setters follow
                // the same rule.
                if (value == _areMetadataEnabled)
                    return;

                SetProperty(ref _areMetadataEnabled, value);
            }
        }

        [OdinSerialize]
        public MetadataSelectionStatus SelectionStatus
        {
            get => _selectionStatus;
            private set
            {
                if (value == _selectionStatus) return;
                SetProperty(ref _selectionStatus, value);
            }
        }

        [OdinSerialize]
        public MetadataImportState SelectionMetadataImportState
        {
            get => _selectionMetadataImportState;
            private set
            {
                if (value == _selectionMetadataImportState) return;
                SetProperty(ref _selectionMetadataImportState, value);
            }
        }

        public HierarchyTreeElement SelectedTreeElement
        {
            get => _selectedTreeElement;
            private set
            {
                if (value == _selectedTreeElement) return;
                SetProperty(ref _selectedTreeElement, value);
            }
        }

        [OdinSerialize]
        public MetadataProperties SelectedMetadataProperties
        {
            get => _selectedMetadataProperties;
            private set
            {
                if (value == _selectedMetadataProperties) return;
                SetProperty(ref _selectedMetadataProperties, value);
            }
        }

        /// <summary>
        /// The reset runs first. It raises Deinitialized and unsubscribes from any previously
        /// stored manager. Only then is the new manager stored and subscribed.
        /// </summary>
        [Inject]
        public void Initialize(MetadataManager metadataManager)
        {
            ResetScriptableObjectValues();

            MetadataManager = metadataManager;

            RegisterEvents();
        }

        private void RegisterEvents()
        {
            if (MetadataManager != null)
                MetadataManager.SelectedMetadataPropertiesChanged += MetadataManager_SelectedMetadataPropertiesChanged;
            else
                Debug.LogWarning($"Could not subscribe to the \"{nameof(MetadataManager)}\" as it is null!");
        }

        private void UnregisterEvents()
        {
            if (MetadataManager != null)
                MetadataManager.SelectedMetadataPropertiesChanged -= MetadataManager_SelectedMetadataPropertiesChanged;
        }

        /// <summary>
        /// Lets an AreMetadataEnabled change update the enabled state and static flag before the
        /// base class forwards the notification.
        /// </summary>
        protected override void OnNotifyPropertyChanged(string propertyName)
        {
            if (propertyName == nameof(AreMetadataEnabled))
                UpdateMetadataStatus();

            base.OnNotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Enabling subscribes again and announces true. Disabling unsubscribes, pushes the
        /// disabled status and import state, clears the properties and announces false.
        /// </summary>
        private void UpdateMetadataStatus()
        {
            AreMetadataUsable = AreMetadataEnabled;

            if (AreMetadataEnabled)
            {
                RegisterEvents();
                OnMetadataEnabledStateChanged(true);
                return;
            }

            UnregisterEvents();
            // These go through the setters, so each raises its own change notification for bound
            // listeners.
            SelectionStatus = MetadataSelectionStatus.MetadataDisabled;
            SelectionMetadataImportState = MetadataImportState.MetadataDisabled;
            SelectedMetadataProperties = null;
            OnMetadataEnabledStateChanged(false);
        }

        /// <summary>
        /// Handles a new selection from the manager: it stores the tree element and swaps the
        /// import-state subscription only when the metadata name changed. It then derives the
        /// status and stores the properties.
        /// </summary>
        private void MetadataManager_SelectedMetadataPropertiesChanged(MetadataSelectionStatus selectionStatus,
            HierarchyTreeElement hierarchyTreeElement, MetadataProperties metadataProperties)
        {
            if (MetadataManager == null)
                return;

            // Taken from the manager, not from the event arguments, and compared by Name with the
            // tracked Metadata.
            Metadata incomingMetadata = MetadataManager.SelectedMetadata;

            SelectedTreeElement = hierarchyTreeElement;

            // Check if the newly selected Metadata differs by name from the previous selection.
            if (_selectedMetadata == null || !_selectedMetadata.Name.Equals(incomingMetadata?.Name))
            {
                // Unsubscribe to the previously selected Metadata events.
                if (_selectedMetadata != null && !string.IsNullOrEmpty(_selectedMetadata.Name))
                    _selectedMetadata.ImportStateChanged -= Metadata_ImportStateChanged;
                // Cleared before the checks below, so it stays null unless the incoming Metadata
                // qualifies for a subscription.
                _selectedMetadata = null;

                if (!string.IsNullOrEmpty(incomingMetadata?.Name))
                {
                    SelectionMetadataImportState = incomingMetadata.ImportState;
                    // Relies on the enum's numeric order: only states ordered below
                    // MetadataDisabled get an ImportStateChanged subscription.
                    if (SelectionMetadataImportState < MetadataImportState.MetadataDisabled)
                    {
                        _selectedMetadata = incomingMetadata;
                        _selectedMetadata.ImportStateChanged += Metadata_ImportStateChanged;
                    }
                }
                else
                {
                    // An unnamed or null incoming Metadata is reported as NotAvailable.
                    SelectionMetadataImportState = MetadataImportState.NotAvailable;
                }
            }

            // Keeps the given status when it is PendingMetadata, when no Metadata is selected, or
            // when the import state is Removed or later in the enum. Otherwise it becomes
            // NoMetadata. Example: a status of Metadata whose import state is ordered below
            // Removed yields NoMetadata.
            SelectionStatus = selectionStatus == MetadataSelectionStatus.PendingMetadata
                              || incomingMetadata == null
                              || incomingMetadata.ImportState >= MetadataImportState.Removed ? selectionStatus : MetadataSelectionStatus.NoMetadata;
            // Assigned after SelectionStatus, so a listener reacting to the status change still
            // reads the previous properties.
            SelectedMetadataProperties = metadataProperties;
        }

        /// <summary>
        /// When metadata are disabled it only forces the disabled values. Otherwise it maps the
        /// state to a status and, if the state differs from the stored one, asks the manager again
        /// for the selected element's properties. It keeps them only when the manager returns the
        /// same Metadata that is being tracked.
        /// </summary>
        private void Metadata_ImportStateChanged(MetadataImportState metadataImportState)
        {
            if (!AreMetadataEnabled)
            {
                SelectionStatus = MetadataSelectionStatus.MetadataDisabled;
                SelectionMetadataImportState = MetadataImportState.MetadataDisabled;
                return;
            }

            SelectionStatus = ConvertImportStateToSelectionStatus(metadataImportState);

            if (metadataImportState != SelectionMetadataImportState)
            {
                // Fails over to null properties and NoMetadata when the lookup fails or yields a
                // different Metadata.
                if (MetadataManager.TryGetMetadataPropertiesFromHierarchyTreeElement(SelectedTreeElement, out var metadata, out MetadataProperties metadataProperties)
                    && metadata.Equals(_selectedMetadata))
                {
                    SelectedMetadataProperties = metadataProperties;
                }
                else
                {
                    SelectedMetadataProperties = null;
                    SelectionStatus = MetadataSelectionStatus.NoMetadata;
                }

                // Stored last, so the comparison above still sees the previous state.
                SelectionMetadataImportState = metadataImportState;
            }
        }

        /// <summary>
        /// Each listed import state maps to one of three statuses; any value not listed throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static MetadataSelectionStatus ConvertImportStateToSelectionStatus(MetadataImportState metadataImportState)
        {
            switch (metadataImportState)
            {
                case MetadataImportState.Uploaded:
                case MetadataImportState.UploadFailed:
                case MetadataImportState.UploadPending:
                case MetadataImportState.UploadInProgress:
                    return MetadataSelectionStatus.PendingMetadata;
                case MetadataImportState.NotAvailable:
                case MetadataImportState.MetadataDisabled:
                    return MetadataSelectionStatus.NoMetadata;
                case MetadataImportState.Imported:
                case MetadataImportState.Finished:
                case MetadataImportState.FinishedWithWarnings:
                case MetadataImportState.Removed:
                    return MetadataSelectionStatus.Metadata;
                default:
                    throw new ArgumentOutOfRangeException(nameof(metadataImportState), metadataImportState,
                        $"Can not react to any given {nameof(MetadataSelectionStatus)} with the given " +
                        $"{nameof(MetadataImportState)} \"{metadataImportState}\"..");
            }
        }

        /// <summary>
        /// Public teardown that takes the same reset path as Initialize.
        /// </summary>
        public void Deinitialize()
        {
            ResetScriptableObjectValues();
        }

        public override void ResetScriptableObjectValues()
        {
            base.ResetScriptableObjectValues();
            OnModelDeinitialized();
        }

        /// <summary>
        /// Listeners such as the view model are notified before the manager subscription is
        /// removed.
        /// </summary>
        private void OnModelDeinitialized()
        {
            Deinitialized?.Invoke();
            UnregisterEvents();
        }

        private void OnMetadataEnabledStateChanged(bool state)
        {
            MetadataEnabledStateChanged?.Invoke(state);
        }
    }
}
