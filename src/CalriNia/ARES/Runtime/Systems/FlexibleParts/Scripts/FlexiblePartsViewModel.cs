/*
 * A Zenject-injected ScriptableObject view model that exposes the flexible-part (wire) controls to
 * data binding and relays them to a FlexiblePartsManager. The injection method stores the manager,
 * creates the clip, generate and reset commands, and subscribes to both this object's own
 * PropertyChanged and the manager's generation-state event. From then on, slider and toggle
 * changes made by bound UI are forwarded as manager setting updates, and generation progress
 * reported by the manager comes back as a single bindable tuple. OnDisable undoes the bindings and
 * subscriptions, but only if injection ever happened.
 */
using Microsoft.MixedReality.Toolkit.Utilities;
using Peppermint.DataBinding;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using UnityEngine;
using Zenject;

#pragma warning disable CS0618 // Type or member is obsolete

namespace CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/Flexible Parts ViewModel")]
    public class FlexiblePartsViewModel : SerializedViewModelBase
    {
        private bool _isFeatureSupported;
        private GridObjectCollection _clipCollection;
        private ICommand _addWireClipCommand;
        private ICommand _generateWireCommand;
        private ICommand _resetWireCommand;
        private bool _elasticToggledValue;
        private float _thicknessSliderValue;
        private float _smoothnessSliderValue;
        /// <summary>
        /// Holds the latest generation state together with the hierarchy element it belongs to, so
        /// a binding receives both in one change notification.
        /// </summary>
        private (FlexiblePartGenerationState generationState, HierarchyTreeElement associatedElement) _flexiblePartGenerationStateAndTarget;

        private FlexiblePartsManager _flexiblePartsManager;
        private HierarchyTreeElement _prevHierarchyElement;

        // ---------------------
        // Section: Properties
        // ---------------------
        #region Properties

        [field: SerializeField]
        public bool IsFeatureSupported
        {
            get => _isFeatureSupported;
            set => SetProperty(ref _isFeatureSupported, value);
        }
        
        [field: SerializeField]
        public GridObjectCollection ClipCollection
        {
            get => _clipCollection;
            set => SetProperty(ref _clipCollection, value);
        }
        
        [field: SerializeField]
        public ICommand AddWireClipCommand
        {
            get => _addWireClipCommand;
            set => SetProperty(ref _addWireClipCommand, value);
        }

        [field: SerializeField]
        public ICommand GenerateWireCommand
        {
            get => _generateWireCommand;
            set => SetProperty(ref _generateWireCommand, value);
        }

        [field: SerializeField]
        public ICommand ResetWireCommand
        {
            get => _resetWireCommand;
            set => SetProperty(ref _resetWireCommand, value);
        }

        [field: SerializeField]
        public bool ElasticToggledValue
        {
            get => _elasticToggledValue;
            set => SetProperty(ref _elasticToggledValue, value);
        }

        [field: SerializeField]
        public float ThicknessSliderValue
        {
            get => _thicknessSliderValue;
            set => SetProperty(ref _thicknessSliderValue, value);
        }

        [field: SerializeField]
        public float SmoothnessSliderValue
        {
            get => _smoothnessSliderValue;
            set => SetProperty(ref _smoothnessSliderValue, value);
        }

        [field: SerializeField]
        public (FlexiblePartGenerationState generationState, HierarchyTreeElement associatedElement) FlexiblePartGenerationStateAndTarget
        {
            get => _flexiblePartGenerationStateAndTarget;
            set => SetProperty(ref _flexiblePartGenerationStateAndTarget, value);
        }

        #endregion

        // ---------------------
        // Section: (De-) Initialization
        // ---------------------
        #region (De-) Initialization

        [Inject]
        private void Install(FlexiblePartsManager flexiblePartsManager)
        {
            // The manager must be stored before AttachDataBinding runs, because the commands are
            // built from its methods.
            _flexiblePartsManager = flexiblePartsManager;
            AttachDataBinding();
            RegisterEvents();
        }

        private void OnDisable()
        {
            // Without injection there are no commands, handler or event subscriptions to remove,
            // so nothing is undone.
            if (_flexiblePartsManager == null) { return; }
            DetachDataBinding();
            UnregisterEvents();
        }

        private void AttachDataBinding()
        {
            // The lambda reads ClipCollection each time the command executes, so a collection
            // assigned after binding is still the one passed to AddClip.
            AddWireClipCommand = new DelegateCommand(
                () =>
                {
                    _flexiblePartsManager.AddClip(ClipCollection);
                }, _flexiblePartsManager.CanAddClip);
            GenerateWireCommand = new DelegateCommand(_flexiblePartsManager.GenerateAsync, _flexiblePartsManager.CanGenerateFlexiblePart);
            ResetWireCommand = new DelegateCommand(_flexiblePartsManager.Reset, _flexiblePartsManager.CanResetFlexiblePart);

            // The handler is attached before IsFeatureSupported is assigned, so that assignment
            // also goes through the handler, whose switch has no case for it and ignores it.
            PropertyChanged += DataModel_OnPropertyChanged;
            IsFeatureSupported = _flexiblePartsManager.IsFeatureSupported(); 
        }

        private void DetachDataBinding()
        {
            // Setting the commands to null notifies bound controls, so they stop holding commands
            // that point at the manager.
            AddWireClipCommand = null;
            GenerateWireCommand = null;
            ResetWireCommand = null;
            PropertyChanged -= DataModel_OnPropertyChanged;
        }

        private void RegisterEvents()
        {
            _flexiblePartsManager.GenerationStateUpdated += FlexibleManager_OnGenerationStateUpdated;
        }

        private void UnregisterEvents()
        {
            _flexiblePartsManager.GenerationStateUpdated -= FlexibleManager_OnGenerationStateUpdated;
        }

        #endregion

        // ---------------------
        // Section: Methods
        // ---------------------
        #region Methods

        private void DataModel_OnPropertyChanged(object sender, string propertyName)
        {
            // The handler listens to this view model's own notifications, so UI writes to the
            // bound properties turn into manager calls here; other property names fall through and
            // are ignored.
            switch (propertyName)
            {
                case nameof(ElasticToggledValue):
                    // The new bool is not passed on: each change notification flips the manager's
                    // elasticity setting once.
                    _flexiblePartsManager.ToggleElasticitySetting();
                    break;
                case nameof(ThicknessSliderValue):
                    _flexiblePartsManager.UpdateThicknessSetting(ThicknessSliderValue);
                    break;
                case nameof(SmoothnessSliderValue):
                    _flexiblePartsManager.UpdateSmoothnessSetting(SmoothnessSliderValue);
                    break;
            }
        }

        private void FlexibleManager_OnGenerationStateUpdated(FlexiblePartGenerationState generationState, bool? isSuccess, HierarchyTreeElement originalHierarchyElement, GameObject generatedFlexiblePart)
        {
            // Only the state and the source element are kept; the success flag and the generated
            // object from the event are dropped.
            FlexiblePartGenerationStateAndTarget = (generationState, originalHierarchyElement);
        }
        #endregion
    }
}
