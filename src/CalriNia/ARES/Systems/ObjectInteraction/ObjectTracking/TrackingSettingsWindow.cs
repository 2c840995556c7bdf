/*
 * Settings panel that edits a TrackingSettings object in place. FillSettings binds an image helper
 * toggle and slider to shader properties of the helper's shared material, then stores the settings
 * and builds the debug toggles and four dropdowns from them. Each dropdown item carries a callback
 * that writes the chosen mode or profile key back into that same object, which CurrentSettings
 * returns. FillSettings must run before any callback fires, since every setter dereferences
 * _settings.
 */
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking
{
    public class TrackingSettingsWindow : CalriNiaGUIElement
    {
        private TrackingSettings _settings;
        
        [SerializeField] private RegularDropDown _snappingDropDown;
        [SerializeField] private RegularDropDown _cameraViewDropDown;
        [SerializeField] private RegularDropDown _trackingProfileDropDown;
        [SerializeField] private RegularDropDown _trackingSensitiveProfileDropDown;
        [SerializeField] private CalriNiaAction _showDebugView;
        [SerializeField] private CalriNiaAction _logDebugMessages;
        [SerializeField] private Renderer _learningFeedbackRenderer;
        [SerializeField] private CalriNiaSlider _imageSlider;
        [SerializeField] private CalriNiaAction _activateImageHelper;
        [SerializeField] private MeshRenderer _imageHelper;
        /// <summary>
        /// Shared material, so slider changes to _TargetIndex affect every renderer that uses it.
        /// </summary>
        private Material _materialOfImageHelper;
        private int _imageAmount;

        public TrackingSettings CurrentSettings => _settings;
        public Renderer LearningFeedbackRenderer => _learningFeedbackRenderer;

        public void FillSettings(TrackingSettings settings)
        {
            // The toggle's current state is applied right away, so the helper's visibility matches
            // the button before any click.
            _activateImageHelper.SetAction(ActivateImageHelper);
            ActivateImageHelper();
            _materialOfImageHelper = _imageHelper.sharedMaterial;
            // The image count comes from the material's integer _TextureAmount and becomes the
            // slider's step count.
            _imageAmount = _materialOfImageHelper.GetInt("_TextureAmount");
            CalriNiaSliderParamters parameters = new CalriNiaSliderParamters { StepCount = _imageAmount, OnValueChanged = ImageValueChanged };
            _imageSlider.Initialize(parameters);
            // Skipped when there are no images, since % 0 would throw. Otherwise the stored index
            // is wrapped into range without firing ImageValueChanged; for example, _TargetIndex 7
            // with 5 images selects step 2.
            if (_imageAmount > 0)
            {
                var activeImage = _materialOfImageHelper.GetInt("_TargetIndex");
                _imageSlider.SetValueWithoutNotify(activeImage % _imageAmount);
            }
            // Stored only after the image helper setup and before the debug and dropdown setup,
            // both of which read _settings.
            _settings = settings;
            SetDebugViewButton();
            SetDropDownElements();
        }

        /// <summary>
        /// The delta argument is ignored; the slider's current step is written as the target index.
        /// </summary>
        private void ImageValueChanged(float delta)
        {
            var currentStep = _imageSlider.CurrentStep;
            _materialOfImageHelper.SetInt("_TargetIndex",currentStep);
        }

        private void ActivateImageHelper()
        {
            var isToggled = _activateImageHelper.InteractableComponent.IsToggled;
            _imageHelper.enabled = isToggled;
        }

        /// <summary>
        /// Each toggle first shows the stored value, then its action copies the toggled state back
        /// into DebugSettings on each press.
        /// </summary>
        private void SetDebugViewButton()
        {
            _showDebugView.SetToggledState(_settings.DebugSettings.ShowDebugView);
            _showDebugView.SetAction(SetDebugView);
            _logDebugMessages.SetToggledState(_settings.DebugSettings.LogDebugSettings);
            _logDebugMessages.SetAction(LogDebugMessages);
        }

        private void SetDropDownElements()
        {
            // Each current index selects the preselected item in its dropdown.
            var snappingIndex = _settings.TrackerControlSettings.GetCurrentSnappingDefinitionIndex();
            SetupTrackingControlDropDown(_snappingDropDown, _settings.TrackerControlSettings.SnappingLocaDefinitions,
                SetSnappingValue, snappingIndex);

            var fieldOfViewIndex = _settings.TrackerControlSettings.GetCurrentFieldOfViewDefinitionIndex();
            SetupTrackingControlDropDown(_cameraViewDropDown,
                _settings.TrackerControlSettings.FieldOfViewLocaDefinitions, SetCameraFovValue, fieldOfViewIndex);
            
            var trackingProfileIndex = _settings.GetTrackingProfileIndex();
            SetupTrackingProfilesDropDown(_trackingProfileDropDown, _settings.TrackingProfiles, trackingProfileIndex);
            
            var sensitiveProfileIndex = _settings.GetTrackingSensitiveProfileIndex();
            SetupTrackingSensitiveProfilesDropDown(_trackingSensitiveProfileDropDown, _settings.TrackingSensitiveProfiles,
                sensitiveProfileIndex);
        }

        /// <summary>
        /// items and actions are built index for index, so selecting item n runs action n.
        /// </summary>
        private void SetupTrackingControlDropDown<T>(RegularDropDown dropDown,
            List<TrackingControlSettings<T>> definitions, System.Action<T> dropDownCallback, int currentIndex)
            where T : System.Enum
        {
            List<System.Action> actions = new List<System.Action>();
            List<DropDownItemContainer> items = new List<DropDownItemContainer>();

            for (var i = 0; i < definitions.Count; i++)
            {
                DropDownItemContainer item = new DropDownItemContainer
                {
                    UseLocaID = true, 
                    LocalizedString = definitions[i].ID, 
                    Icon = definitions[i].Icon,
                    UseIcon = true
                };
                // Copying Mode into a local gives each closure its own value. Capturing the loop
                // variable i instead would leave every closure reading definitions[Count] and
                // failing.
                var mode = definitions[i].Mode;
                actions.Add(() => { dropDownCallback?.Invoke(mode); });
                items.Add(item);
            }

            dropDown.InitializeDropDownItems(items, actions, currentIndex);
        }

        /// <summary>
        /// Same pattern for profiles, except that each item keeps the profile's Identifier string
        /// and selecting it sets the current profile key.
        /// </summary>
        private void SetupTrackingProfilesDropDown(RegularDropDown dropDown, System.Collections.ObjectModel.ReadOnlyCollection<TrackingProfile> profiles, int currentIndex)
        {
            List<DropDownItemContainer> items = new List<DropDownItemContainer>();
            List<System.Action> actions = new List<System.Action>();

            foreach (var profile in profiles)
            {
                DropDownItemContainer item = new DropDownItemContainer
                {
                    UseLocaID = true,
                    LocalizedString = profile.LocalizedDescription,
                    Icon = profile.Icon,
                    UseIcon = true
                };
                items.Add(item);
                var identifier = profile.Identifier;
                actions.Add(() => { SetTrackingProfile(identifier); });
            }
            
            dropDown.InitializeDropDownItems(items, actions, currentIndex);
        }

        /// <summary>
        /// Mirrors the tracking profile dropdown, but writes the sensitive profile key.
        /// </summary>
        private void SetupTrackingSensitiveProfilesDropDown(RegularDropDown dropDown, System.Collections.ObjectModel.ReadOnlyCollection<TrackingSensitiveProfile> profiles, int currentIndex)
        {
            List<DropDownItemContainer> items = new List<DropDownItemContainer>();
            List<System.Action> actions = new List<System.Action>();

            foreach (var profile in profiles)
            {
                DropDownItemContainer item = new DropDownItemContainer
                {
                    UseLocaID = true,
                    LocalizedString = profile.LocalizedDescription,
                    Icon = profile.Icon,
                    UseIcon = true
                };
                items.Add(item);
                var identifier = profile.Identifier;
                actions.Add(() => { SetTrackingSensitiveProfile(identifier); });
            }
            
            dropDown.InitializeDropDownItems(items, actions, currentIndex);
        }
        private void SetSnappingValue(ModelSnappingMode mode)
        {
            _settings.TrackerControlSettings.CurrentSnappingMode = mode;
        }

        private void SetCameraFovValue(CameraFieldOfView mode)
        {
            _settings.TrackerControlSettings.CurrentFieldOfView = mode;
        }

        private void SetDebugView()
        {
            _settings.DebugSettings.ShowDebugView = _showDebugView.InteractableComponent.IsToggled;
        }

        private void LogDebugMessages()
        {
            _settings.DebugSettings.LogDebugSettings = _logDebugMessages.InteractableComponent.IsToggled;
        }

        /// <summary>
        /// Changing the main profile also sets RelearnNecessary; choosing a sensitive profile below
        /// does not.
        /// </summary>
        private void SetTrackingProfile(string identifier)
        {
            _settings.CurrentProfileKey = identifier;
            _settings.RelearnNecessary = true;
        }
        
        private void SetTrackingSensitiveProfile(string identifier)
        {
            _settings.CurrentSensitiveProfileKey = identifier;
        }

        /// <summary>
        /// Calls GameObject.SetActive only when the object's own active flag changes. activeSelf
        /// ignores whether the parents are active.
        /// </summary>
        public void SetActive(bool value)
        {
            if (gameObject.activeSelf == value)
            {
                return;
            }

            gameObject.SetActive(value);
        }
    }
}
