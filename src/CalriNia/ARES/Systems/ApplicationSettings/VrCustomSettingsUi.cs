/*
 * Runs the VR settings panel: skybox choice, fly mode, floor height and floor color. Start builds
 * the serializer for the VR category and wires the header tabs, toggles, color picker, slider, and
 * the settings manager's save, undo and reset events, then loads saved values into the controls.
 * The skybox dropdown is filled later, after thumbnails load asynchronously. Edits apply live to
 * the scene and mark the manager dirty. Save commits fly mode, height and color and makes the
 * current skybox the new baseline; Undo restores stored values; Reset applies the defaults.
 */
using System.Collections.Generic;
using CalriNia.ARES.Input;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.GlobalGUI.Slider;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Services.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using UtilityBox;
using UtilityBox.MixedReality;
using Zenject;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class VrCustomSettingsUi : MonoBehaviour
	{
		/// <summary>
		/// A slider value rather than a world height; it is assigned on reset and then converted by
		/// SetFloorHeight.
		/// </summary>
		private const float DEFAULT_SETTING_FLOOR_HEIGHT = 0.5f;

		private const VrFlyMode DEFAULT_SETTING_FLY_MODE = VrFlyMode.Teleport;

		/// <summary>
		/// A button index rather than a color, passed to SetItemSelectionByButtonIndex on reset.
		/// </summary>
		private const int DEFAULT_SETTING_FLOOR_COLOR = 1;

		/// <summary>
		/// Layout spacing while header tab 0 is shown; the next constant is the spacing for tab 1.
		/// </summary>
		private const float SKYBOX_SELECTION_TAB_SPACING = 70;

		private const float TELEPORT_SETTINGS_TAB_SPACING = 50;

		[SerializeField]
		[FormerlySerializedAs("_flyNavigationToggleButton")]
		private Interactable _freeFlyToggleButton;

		[SerializeField]
		[FormerlySerializedAs("_vrTeleportToggleButton")]
		private Interactable _teleportToggleButton;

		[SerializeField]
		[FormerlySerializedAs("_lockYAxisToggle")]
		private Interactable _horizontalFlyToggleButton;

		[SerializeField]
		private ExtendedFlatHeader _flatHeader;

		[SerializeField]
		private VerticalLayoutGroup _verticalLayoutGroup;

		[SerializeField]
		private CanvasRegularDropDown _skyboxSelectionDropDown;

		[SerializeField]
		private List<DropDownItemContainer> _defaultSkyboxDropDownItems;

		[SerializeField]
		private FloorColorSelectorHandler _colorSelectorHandler;

		[SerializeField]
		private ActiveStateListener _skyboxTabActiveState;

		[SerializeField]
		private CalriNiaSlider _floorHeightSlider;

		[Inject]
		private SettingsIOMediator _settingsIOMediator;

		[Inject]
		private SkyboxMediator _skyboxMediator;

		[Inject]
		private FlyCameraNavigationMediator _flyCameraNavigationMediator;

		[Inject]
		private HandControllerInputMediator _handControllerInputMediator;

		[Inject]
		private SettingsManager _settingsManager;

		private AresSettingSerializer _aresSettingSerializer;

		private readonly string _vrSkyboxIndexKey = "Surrounding";

		/// <summary>
		/// Skybox index at the last load or save. Undo compares _currentSelectedSkyboxIndex against
		/// it to decide whether to restore.
		/// </summary>
		private int _initialSelectedSkyboxIndex;

		private int _currentSelectedSkyboxIndex;

		/// <summary>
		/// The three fly-mode buttons, made to behave as a radio group through UnToggleOthers;
		/// filled in Start.
		/// </summary>
		private List<Interactable> _toggles;

		/// <summary>
		/// Restores the slider from the stored ground height, defaulting to 0 when nothing is
		/// stored, then moves the ground to match.
		/// </summary>
		private void SetFloorHeightBySetting()
		{
			var floorHeight =
				_aresSettingSerializer.GetFloatData(nameof(VrApplicationSettings.SkyboxGroundHeight), 0);
			
			_floorHeightSlider.SliderValue = floorHeight;
			SetFloorHeight();
		}
		
		private void SetFloorColorBySetting()
		{
			_skyboxMediator.Ground.SetFloorColorBySetting();
		}

		/// <summary>
		/// Stores the raw slider value rather than the converted height, so loading puts it
		/// straight back onto the slider.
		/// </summary>
		private void SaveFloorHeightSetting()
		{
			_aresSettingSerializer.SetFloatData(nameof(VrApplicationSettings.SkyboxGroundHeight), _floorHeightSlider.SliderValue);
		}

		/// <summary>
		/// Detaches the handlers attached in Start, so the settings manager and widgets stop
		/// calling into this destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			_freeFlyToggleButton.OnClick.RemoveListener(FreeFlyButton_Clicked);
			_teleportToggleButton.OnClick.RemoveListener(TeleportButton_Clicked);
			_horizontalFlyToggleButton.OnClick.RemoveListener(HorizontalFlyButton_Clicked);
			_colorSelectorHandler.ColorSelectionChanged -= ColorSelectorHandler_FloorColorChanged;
			_floorHeightSlider.OnValueChanged.RemoveListener(FloorHeightSlider_ValueChanged);
			_settingsManager.SettingGuiSaved -= SettingsManager_SaveChangedSettings;
			_settingsManager.SettingGuiUndo -= SettingsManager_UndoChangedSettings;
			_settingsManager.SettingGuiReset -= SettingsManager_SettingsReset;
		}

		private void Start()
		{
			_toggles = new List<Interactable>
			{
				_freeFlyToggleButton,
				_teleportToggleButton,
				_horizontalFlyToggleButton,
			};

			// Must exist before anything below reads or writes settings, including the async
			// skybox method started a few steps later.
			_aresSettingSerializer = new AresSettingSerializer(SettingCategory.VirtualReality.Id, _settingsIOMediator);

			_flatHeader.Initialize();
			_flatHeader.UpdateHeader();
			_flatHeader.HeaderTabChange += FlatHeader_OnHeaderTabChange;
			
			_freeFlyToggleButton.OnClick.AddListener(FreeFlyButton_Clicked);
			_teleportToggleButton.OnClick.AddListener(TeleportButton_Clicked);
			_horizontalFlyToggleButton.OnClick.AddListener(HorizontalFlyButton_Clicked);

			// Applies the saved fly mode to navigation and mirrors it onto the toggles, so at most
			// one toggle is lit.
			var flyMode = _flyCameraNavigationMediator.GetFlyModeFromSavedData();
			_flyCameraNavigationMediator.SetFlyMode(flyMode);

			var isTeleport = flyMode == VrFlyMode.Teleport;
			var isFreeFly = flyMode == VrFlyMode.FreeFly;
			var isHorizontal = flyMode == VrFlyMode.HorizontalFly;

			_teleportToggleButton.IsToggled = isTeleport;
			_freeFlyToggleButton.IsToggled = isFreeFly;
			_horizontalFlyToggleButton.IsToggled = isHorizontal;

			// Not awaited: Start continues while thumbnails load, and the dropdown and skybox
			// baseline are set only when loading finishes.
			CreateSkyboxThumbnailDropDownItemsAsync();
			_colorSelectorHandler.ColorSelectionChanged += ColorSelectorHandler_FloorColorChanged;

			_floorHeightSlider.OnValueChanged.AddListener(FloorHeightSlider_ValueChanged);
			var floorHeight =
				_aresSettingSerializer.GetFloatData(nameof(VrApplicationSettings.SkyboxGroundHeight), 0);
			_floorHeightSlider.SliderValue = floorHeight;

			_settingsManager.SettingGuiSaved += SettingsManager_SaveChangedSettings;
			_settingsManager.SettingGuiUndo += SettingsManager_UndoChangedSettings;
			_settingsManager.SettingGuiReset += SettingsManager_SettingsReset;
		}

		/// <summary>
		/// Applies the defaults live: first skybox entry, teleport mode, slider 0.5 and floor color
		/// button 1. The toggles are then refreshed from the mediator.
		/// </summary>
		private void SettingsManager_SettingsReset()
		{
			if (_skyboxSelectionDropDown != null)
			{
				_skyboxSelectionDropDown.ElementSelected(null, 0);
			}

			_flyCameraNavigationMediator.SetFlyMode(VrFlyMode.Teleport);
			UpdateFlyModeUi();
			_floorHeightSlider.SliderValue = DEFAULT_SETTING_FLOOR_HEIGHT;
			SetFloorHeight();
			_colorSelectorHandler.SetItemSelectionByButtonIndex(DEFAULT_SETTING_FLOOR_COLOR);
		}

		private void SetFloorHeight()
		{
			// Converts the slider value using the 0..1 slider range and the -4..4 height range
			// before placing the ground.
			var height = TweenUtil.LerpMinMaxValuePair(_floorHeightSlider.SliderValue, 0f, 1f, -4f, 4f);
			SetFloorHeight(height);
		}

		private void SetFloorHeight(float height)
		{
			// Only Y comes from the height; the ground is placed at X and Z of zero.
			_skyboxMediator.Ground.transform.position = VectorUtil.SetY(Vector3.zero, height);
		}

		/// <summary>
		/// Marks the manager dirty and moves the ground immediately; the value is only stored by
		/// SaveFloorHeightSetting.
		/// </summary>
		private void FloorHeightSlider_ValueChanged(float val)
		{
			_settingsManager.IsDirty = true;
			SetFloorHeight();
		}

		private void ColorSelectorHandler_FloorColorChanged(Color selectedFloorColor)
		{
			_settingsManager.IsDirty = true;
			_skyboxMediator.Ground.SetColor(selectedFloorColor);
		}

		private void FlatHeader_OnHeaderTabChange(int tabIndex)
		{
			// Tab 0 gets 70 units of spacing and tab 1 gets 50; any other tab index leaves the
			// spacing as it was.
			switch (tabIndex)
			{
				case 0:
					_verticalLayoutGroup.spacing = SKYBOX_SELECTION_TAB_SPACING;
					break;
				case 1:
					_verticalLayoutGroup.spacing = TELEPORT_SETTINGS_TAB_SPACING;
					break;
			}
		}

		/// <summary>
		/// Reverts to the stored state. The skybox index is rewritten and reapplied only if it
		/// changed since the baseline. Fly mode, floor height and floor color are always reloaded
		/// and pushed to both the scene and the controls.
		/// </summary>
		private void SettingsManager_UndoChangedSettings()
		{
			// Skybox
			if (_currentSelectedSkyboxIndex != _initialSelectedSkyboxIndex)
			{
				// Each dropdown pick was already written to the serializer as it was made, so the
				// baseline index is written back before the skybox is reapplied.
				_aresSettingSerializer.SetIntData(_vrSkyboxIndexKey, _initialSelectedSkyboxIndex);
				_currentSelectedSkyboxIndex = _initialSelectedSkyboxIndex;
				_skyboxMediator.SetSkyboxForXrDevice();
			}

			var flyMode = _flyCameraNavigationMediator.GetFlyModeFromSavedData();

			_flyCameraNavigationMediator.SetFlyMode(flyMode);
			UpdateFlyModeUi();
			
			SetFloorHeightBySetting();
			SetFloorColorBySetting();
		}

		/// <summary>
		/// The skybox index is already written on each selection, so saving only moves the
		/// baseline; the other three settings are persisted here.
		/// </summary>
		private void SettingsManager_SaveChangedSettings()
		{
			_flyCameraNavigationMediator.SaveFlyModeSetting();
			_initialSelectedSkyboxIndex = _currentSelectedSkyboxIndex;
			SaveFloorHeightSetting();
			_colorSelectorHandler.SaveFloorColorSetting();
		}

		/// <summary>
		/// Declared async void, so Start cannot await it or observe its exceptions. The body
		/// continues only after the thumbnails are created.
		/// </summary>
		private async void CreateSkyboxThumbnailDropDownItemsAsync()
		{
			await _skyboxMediator.SkyboxLoader.CreateSkyboxThumbnailsAsyncTask();

			// Defaults come first and loaded thumbnails after them, so stored indexes below the
			// default count always refer to a built-in skybox.
			var thumbnailItems = new List<DropDownItemContainer>(_defaultSkyboxDropDownItems);
			thumbnailItems.AddRange(_skyboxMediator.SkyboxLoader.SkyboxDropDownItems.Values);

			var skyBoxSelectionIndex = _aresSettingSerializer.GetIntData(_vrSkyboxIndexKey, 0);

			// A stored index past the end is reset to 0 and stored again. Example: 3 defaults plus
			// 1 loaded image give 4 items, so a saved index of 5 becomes 0.
			if (skyBoxSelectionIndex > thumbnailItems.Count - 1)
			{
				skyBoxSelectionIndex = 0;
				_aresSettingSerializer.SetIntData(_vrSkyboxIndexKey, skyBoxSelectionIndex);
				Debug.Log(
					"Seems user has deleted custom skybox image that previously set in settings. Resetting to first skybox");
			}

			_skyboxSelectionDropDown.InitializeDropDownItems(thumbnailItems, DropDown_SkyboxSelectionChanged,
				skyBoxSelectionIndex);

			if (_skyboxSelectionDropDown != null)
			{
				// Reads back the index the dropdown actually selected and uses it as both the undo
				// baseline and the current value.
				_initialSelectedSkyboxIndex = _currentSelectedSkyboxIndex = _skyboxSelectionDropDown.SelectedDropDownItemIndex;
			}
		}

		/// <summary>
		/// Writes the pick to the serializer before asking the mediator to apply the skybox, then
		/// records it as current for Undo to compare.
		/// </summary>
		private void DropDown_SkyboxSelectionChanged(int index)
		{
			_aresSettingSerializer.SetIntData(_vrSkyboxIndexKey, index);
			_skyboxMediator.SetSkyboxForXrDevice();
			_currentSelectedSkyboxIndex = index;
		}

		/// <summary>
		/// Turning this button on selects FreeFly and clears the other two buttons. Turning it off
		/// leaves no fly mode (None). Either way the manager is marked dirty.
		/// </summary>
		private void FreeFlyButton_Clicked()
		{
			var isFreeFly = _freeFlyToggleButton.IsToggled;
			var controlMode = isFreeFly ? VrFlyMode.FreeFly : VrFlyMode.None;

			_settingsManager.IsDirty = true;

			if (isFreeFly)
			{
				UnToggleOthers(_freeFlyToggleButton);
			}

			_flyCameraNavigationMediator.SetFlyMode(controlMode);
		}

		/// <summary>
		/// Same pattern as FreeFlyButton_Clicked, for Teleport.
		/// </summary>
		private void TeleportButton_Clicked()
		{
			var isTeleport = _teleportToggleButton.IsToggled;
			var controlMode = isTeleport ? VrFlyMode.Teleport : VrFlyMode.None;

			_settingsManager.IsDirty = true;

			if (isTeleport)
			{
				UnToggleOthers(_teleportToggleButton);
			}

			_flyCameraNavigationMediator.SetFlyMode(controlMode);
		}

		/// <summary>
		/// Same pattern as FreeFlyButton_Clicked, for HorizontalFly.
		/// </summary>
		private void HorizontalFlyButton_Clicked()
		{
			var isHorizontalFly = _horizontalFlyToggleButton.IsToggled;
			var controlMode = isHorizontalFly ? VrFlyMode.HorizontalFly : VrFlyMode.None;

			_settingsManager.IsDirty = true;

			if (isHorizontalFly)
			{
				UnToggleOthers(_horizontalFlyToggleButton);
			}

			_flyCameraNavigationMediator.SetFlyMode(controlMode);
		}

		/// <summary>
		/// Brings the three toggles in line with the mediator's current mode. It is called after
		/// Reset and Undo change that mode from code.
		/// </summary>
		public void UpdateFlyModeUi()
		{
			var currentFlyMode = _flyCameraNavigationMediator.CurrentFlyMode;

			var isTeleport = currentFlyMode == VrFlyMode.Teleport;
			var isFreeFly = currentFlyMode == VrFlyMode.FreeFly;
			var isHorizontalFly = currentFlyMode == VrFlyMode.HorizontalFly;

			_teleportToggleButton.IsToggled = isTeleport;
			_freeFlyToggleButton.IsToggled = isFreeFly;
			_horizontalFlyToggleButton.IsToggled = isHorizontalFly;
		}

		/// <summary>
		/// Identifies the clicked button by its GameObject instance ID and turns off every other
		/// toggle in _toggles.
		/// </summary>
		private void UnToggleOthers(Interactable currentInteractable)
		{
			foreach (var interactable in _toggles)
			{
				if (!interactable.gameObject.GetInstanceID()
					    .Equals(currentInteractable.gameObject.GetInstanceID()))
				{
					interactable.IsToggled = false;
				}
			}
		}
	}
}
