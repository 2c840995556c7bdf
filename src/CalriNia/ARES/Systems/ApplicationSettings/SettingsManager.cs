/*
 * Builds and drives the settings window. SettingsManager wires its callbacks into a
 * SettingsGUIActions bundle, and BaseSettingsGUIController turns a category container's exposed
 * items into prefab rows on a content page. The base prefab and its category tabs are created on
 * the first open and reused afterwards, while each content page is destroyed and rebuilt, and
 * every dropdown is told which other colliders to ignore. User edits flow back through the
 * SetSettingsValue delegate, and provider change events and multi-user connection changes flow
 * forward to refresh the MultiUser page and its blocker. Once settings are initialized,
 * SettingsManager also positions the skybox ground from the stored floor height.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.ApplicationSettingsProvider;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;
using Zenject;
using Application = CalriNia.VeldeLin.Core.Application.CalnoDex;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UtilityBox;
using static UnityEngine.Object;

#endregion

namespace CalriNia.ARES.Systems.ApplicationSettings
{
    /// <summary>
    /// Generic controller for the settings GUI, where T is the mediator type that the profile,
    /// actions and header share. It keeps the instantiated base prefab in SettingsBase and the
    /// current page in _configPageGameObject, and it replaces that page on every
    /// InitializeContentPage call.
    /// </summary>
    public abstract class BaseSettingsGUIController<T> : ARESDetachableMenuGUIController, IARESSettingsGUIController
        where T : BaseCalriNiaGUIMediator
    {
        /// <summary>
        /// Cleared and refilled on each tab initialization, and the same list instance is handed to
        /// the flat header.
        /// </summary>
        private readonly List<SettingsHeaderStruct> _headerStructs = new List<SettingsHeaderStruct> ();
        private readonly SettingsGUIActions<T> _actions;

        private Transform _settingsItemsParent;
        private GameObject _configPageGameObject;
        /// <summary>
        /// Holds the category of the page that InitializeContentPage built last. It is compared
        /// against "MultiUser" to decide the blocker and refresh behaviour, and stays null until a
        /// page has been built.
        /// </summary>
        private string _currentPresentedContainer;
        public bool IsMultiuserActive;
        protected abstract SettingsGUIBehaviour<T> SettingsBase { get; set; }
        private ARESSettingsGUIProfile<T> _profile { get; }

        public string CurrentPresentedContainer => _currentPresentedContainer;

        public BaseSettingsGUIController(ARESSettingsGUIProfile<T> profile, SettingsGUIActions<T> actions) : base(actions)
        {
            _profile = profile;
            _actions = actions;
        }

        /// <summary>
        /// The session state is stored even when no GUI exists, so a later page build can reuse it.
        /// The blocker is shown only when the presented page is the MultiUser category and a
        /// session is active, and any other page hides it.
        /// </summary>
        public void UpdateMultiUserActiveState(bool isMultiUserActive)
        {
            IsMultiuserActive = isMultiUserActive;
            if (!SettingsBase)
            {
                return;
            }
            if (SettingsBase.Blocker != null)
            {
                var isBlockerActive = _currentPresentedContainer.Equals("MultiUser");
                isBlockerActive = isBlockerActive && IsMultiuserActive;
                SettingsBase.Blocker.gameObject.SetActive(isBlockerActive);
            }
        }

        /// <summary>
        /// The order is required: the GUI must exist before OnGuiOpened runs, and values are pushed
        /// into rows only after that. No page rows are built here, so UpdateContentPageValues only
        /// reaches rows that already exist.
        /// </summary>
        public void OpenGUI(List<string> categoryHeaderNames, List<LocalizedString> categoryLocaIds,
                            List<Texture2D> textures, ICategorySettingsContainer container)
        {
            var guiElement = InitializeGui(categoryHeaderNames, categoryLocaIds, textures, container);
            OnGuiOpened(guiElement);
            UpdateContentPageValues(container);
        }

        public override void CloseGui()
        {
            // Not in use afterwards - is triggered by the actions.comfirmationAction provided by the open save settings dialogue call
        }

        /// <summary>
        /// This is the real close path, called once the save-state confirmation completes, and it
        /// reaches the base close that CloseGui no longer forwards to.
        /// </summary>
        public void CloseGUIWithSettingsSaveStateConfirmed() => base.CloseGui();

        /// <summary>
        /// Returns null when nothing was ever instantiated, and otherwise destroys the base prefab
        /// instance.
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (SettingsBase == null)
            {
                return null;
            }

            return DestroyGui(SettingsBase.gameObject, true);
        }

        // Base Gui Initialization        
        private ICalriNiaGUIElement InitializeGui(List<string> categoryHeaderNames, List<LocalizedString> categoryLocaIds,
                                                   List<Texture2D> textures, ICategorySettingsContainer container)
        {
            // The base prefab and tabs are created only on the first open, so on later opens the
            // tab lists passed in are ignored.
            if (!SettingsBase)
            {
                InstantiateGUIPrefabBase();
                InitializeCategoryHeaderTabs(categoryHeaderNames, categoryLocaIds, textures);
            }
            
            return InitializeGUI(SettingsBase.gameObject);
        }
        
        private void InstantiateGUIPrefabBase()
        {
            // Instantiated under AppUiTransform. The items parent is cached because every content
            // page is parented to it.
            SettingsBase = Instantiate(_profile.SettingBasePrefab, AppUiTransform);
            _settingsItemsParent = SettingsBase.SettingsItemsParent;
            // The save button gets the save-all handler through SetAction and the multi-user apply
            // handler through AddListener, while the reset button gets only the reset handler.
            SettingsBase.SaveButton.SetAction(SaveButton_SaveAllSettings);
            SettingsBase.SaveButton.AddListener(SaveButton_ApplyMultiUserSettings);
            SettingsBase.ResetButton.SetAction(ResetButton_ResetAllSettings);
        }
        
        private void SaveButton_SaveAllSettings() => _actions.SaveAllSettings();
        
        /// <summary>
        /// Uses a null-conditional call because ApplyMultiUserSettings may be unassigned, whereas
        /// the save and reset handlers invoke their delegates directly.
        /// </summary>
        private void SaveButton_ApplyMultiUserSettings() => _actions.ApplyMultiUserSettings?.Invoke();
        
        private void ResetButton_ResetAllSettings() => _actions.ResetAllSettings();

        private void InitializeCategoryHeaderTabs(List<string> categoryNames, List<LocalizedString> categoryLocaIDs, List<Texture2D> textures)
        {
            // The three lists are read at the same index, so locaIDs and textures need at least as
            // many entries as categoryNames, or indexing throws ArgumentOutOfRangeException. Only
            // tab 0 is built as selected, which matches SetTabSelected(0).
            _headerStructs.Clear();
            for (var i = 0; i < categoryNames.Count; i++)
            {
                var categoryName = categoryNames[i];
                var localizedString = categoryLocaIDs[i];
                var icon = textures[i];
                var isSelected = i == 0;
                var headerStruct = new SettingsHeaderStruct(categoryName, localizedString, icon, isSelected);
                _headerStructs.Add(headerStruct);
            }

            var flatHeader = SettingsBase.GetComponentInChildren<SettingsFlatHeader<T>>();
            flatHeader.Initialize(_profile.ConfigTabHeader, _headerStructs, _actions);
            flatHeader.SetTabSelected(0);
        }

        /// <summary>
        /// Destroys the previous page and builds a new one for container.Category, with one row per
        /// item in SettingsRaw.Values. The colliders of the save and reset buttons and of every
        /// created row are collected, so each open dropdown can ignore all of them except its own.
        /// </summary>
        public virtual void InitializeContentPage(ICategorySettingsContainer container)
        {
            _currentPresentedContainer = container.Category;
            var values = container.SettingsRaw.Values;
            if (_configPageGameObject != null)
            {
                DestroyGui(_configPageGameObject, true);
            }

            _configPageGameObject = Instantiate(_profile.ConfigPage, _settingsItemsParent);
            _configPageGameObject.name = _currentPresentedContainer;
            var enumSettings = new List<SettingsEnumGUIType>();
            var multiEnumSettings = new List<SettingsMultiEnumGUIType>();
            var contentPageColliders = new List<Collider>();
            contentPageColliders.Add(SettingsBase.SaveButton.GetComponent<Collider>());
            contentPageColliders.Add(SettingsBase.ResetButton.GetComponent<Collider>());
            foreach (var item in values)
            {
                // The cast throws InvalidCastException if the container holds a different item
                // type. A null result, from an item that is unexposed or has no handler, adds no
                // colliders.
                var labelAndItem = CreateLabelAndValue(container.Category, (ARESSettingsItem)item);
                var enumItem = labelAndItem as SettingsEnumGUIType;
                var multiEnumItem = labelAndItem as SettingsMultiEnumGUIType;
                if (labelAndItem != null)
                {
                    contentPageColliders.AddRange(labelAndItem.GetComponentsInChildren<Collider>());
                }
                if (enumItem || multiEnumItem)
                {
                    if (enumItem)
                    {
                        enumSettings.Add(enumItem);
                    }

                    if (multiEnumItem)
                    {
                        multiEnumSettings.Add(multiEnumItem);
                    }
                }
            }

            // Each dropdown ignores every collected collider except its own. For example, with
            // buttons S and R and rows A (a dropdown) and B, A's ignore list holds S, R and B's
            // colliders.
            foreach (var enumSetting in enumSettings)
            {
                var ownColliders = enumSetting.GetComponentsInChildren<Collider>().ToList();
                var ignoreColliders = new List<Collider>();
                ignoreColliders.AddRange(contentPageColliders);
                ignoreColliders.RemoveRange(ownColliders);
                enumSetting.RegularDropdown.IgnoreCollidersDuringDropDown = ignoreColliders;
            }

            // Multi-enum rows contain several dropdowns, so each inner dropdown gets its own list,
            // and colliders of the other dropdowns in the same row stay in that list.
            foreach (var enumSetting in multiEnumSettings.SelectMany(i => i.RegularDropdowns))
            {
                var ownColliders = enumSetting.GetComponentsInChildren<Collider>().ToList();
                var ignoreColliders = new List<Collider>();
                ignoreColliders.AddRange(contentPageColliders);
                ignoreColliders.RemoveRange(ownColliders);
                enumSetting.IgnoreCollidersDuringDropDown = ignoreColliders;
            }
        }

        /// <summary>
        /// Builds one row and returns its value GUI component, or null when the item is unexposed,
        /// has no registered handler or is a button. Multi-enum rows use a dedicated container,
        /// while other rows get layout adjustments by type on their HorizontalLayoutGroup.
        /// </summary>
        private SettingsValueGUIType CreateLabelAndValue(string settingsCategory, ARESSettingsItem settingsItem)
        {
            if (!settingsItem.IsExposed)
            {
                return null;
            }

            GameObject settingItem;
            if (settingsItem.SettingValueTypes == SettingsValueTypes.Unity_MultiEnum)
            {
                settingItem = Instantiate(_profile.SettingItemContainerForToolCustomization.gameObject,
                                          _configPageGameObject.transform);
            }
            else
            {
                settingItem = Instantiate(_profile.SettingItemContainer.gameObject, _configPageGameObject.transform);
                var layout = settingItem.GetComponent<HorizontalLayoutGroup>();
                if (settingsItem.SettingValueTypes == SettingsValueTypes.Unity_Int ||
                    settingsItem.SettingValueTypes == SettingsValueTypes.ToolCustomization_ModelSizePreset)
                {
                    layout.childControlWidth = false;
                }
                else if (settingsItem.SettingValueTypes == SettingsValueTypes.Unity_Enum)
                {
                    layout.padding.right = -10;
                }
                else if (settingsItem.SettingValueTypes == SettingsValueTypes.ToolCustomization_Switch)
                {
                    layout.padding.left = 7;
                    layout.padding.right = -15;
                }
            }

            settingItem.name = "SettingItem" + settingsItem.SettingValueTypes.ToString();
            var settingItemUIPosition = settingItem.GetComponent<SettingsUiRect>();
            // Items whose value type has no handler prefab get no label or value component.
            if (!_profile.SettingValueHandler.ContainsKey(settingsItem.SettingValueTypes))
            {
                return null;
            }

            var key = settingsItem.Key;
            var value = settingsItem.Value;
            GameObject instancedItem = null;
            SettingsValueGUIType instacedValueGuiType = null;

            // None marks a section header: the handler's SettingsHeaderGUIType receives the
            // localized string as its value and fills both the label and value positions.
            if (settingsItem.SettingValueTypes == SettingsValueTypes.None)
            {
                instancedItem = Instantiate(_profile.SettingValueHandler[settingsItem.SettingValueTypes].gameObject, settingItem.transform);
                instacedValueGuiType = instancedItem.GetComponent<SettingsHeaderGUIType>();
                instacedValueGuiType.Initialize();
                instacedValueGuiType.Value = settingsItem.SettingsItemLocalizedString;
                settingItemUIPosition.Initialize(instancedItem, instancedItem);
            }
            else if (settingsItem.SettingValueTypes == SettingsValueTypes.ToolCustomization_Button)
            {
                // Buttons use the item's own CustomPrefab and create no value component, so this
                // branch returns null.
                instancedItem = Instantiate(settingsItem.CustomPrefab.gameObject, settingItem.transform);
                settingItemUIPosition.Initialize(instancedItem, instancedItem);
            }
            else
            {
                var label = _profile.SettingsLabelPrefab;
                var labelInstance = Instantiate(label, settingItem.transform);
                labelInstance.name = label.name + "_" + settingsItem.SettingValueTypes.ToString();
                var settingsUILabel = labelInstance.GetComponent<SettingsUiLabel>();
                settingsUILabel.SetLabelText(settingsItem.SettingsItemLocalizedString);
                instancedItem = Instantiate(_profile.SettingValueHandler[settingsItem.SettingValueTypes].gameObject,
                                            settingItem.transform);
                instacedValueGuiType = instancedItem.GetComponent<SettingsValueGUIType>();
                if (settingsItem.SettingValueTypes == SettingsValueTypes.Unity_Enum)
                {
                    var enumInstance = instacedValueGuiType as SettingsEnumGUIType;
                    // Only the item keyed "Language" passes true for the additional-option text
                    // override.
                    var overrideTextForAdditionOption = settingsItem.Key == "Language";
                    if (enumInstance != null)
                    {
                        // The value is unboxed with (int), so it must box an int or an int-backed
                        // enum, otherwise InvalidCastException is thrown.
                        enumInstance.Initialize(settingsItem.EnumValue, (int) value, settingsCategory,
                                                settingsItem.isController, overrideTextForAdditionOption);
                    }
                    else
                    {
                        Debug.LogError("Enum type was null, could not initialize enumeration.");
                    }
                }
                else if (settingsItem.SettingValueTypes == SettingsValueTypes.Unity_MultiEnum)
                {
                    var enumInstance = instacedValueGuiType as SettingsMultiEnumGUIType;
                    if (enumInstance != null)
                    {
                        enumInstance.Initialize(settingsItem.MultiEnumValue, (MultiEnum) value, settingsCategory);
                    }
                    else
                    {
                        Debug.LogError("Enum type was null, could not multi enum.");
                    }
                }
                else
                {
                    instacedValueGuiType.Initialize();
                    instacedValueGuiType.Category = settingsCategory;
                }

                // Value is assigned after the type-specific Initialize, and Action reports edits
                // back through SetSettingsValue. Hideable rows built later may append further
                // handlers to this same delegate.
                instacedValueGuiType.Value = value;
                instacedValueGuiType.Key = key;
                instacedValueGuiType.Action = _actions.SetSettingsValue;
                instacedValueGuiType.SetTypeInteractable(settingsItem.isInteractable);
                settingItemUIPosition.Initialize(labelInstance, instancedItem);
            }

            // Hideable rows search backwards through the earlier rows of the page. For example, a
            // row at sibling index 3 checks rows 2, 1 and 0, every controller enum found gets
            // ShowHideSettingsItemOnPanel appended to its Action, and the row is hidden when its
            // TriggerIndex differs from that controller's current selection.
            if (settingsItem.isHiddenable)
            {
                if (instacedValueGuiType == null)
                {
                    return instacedValueGuiType;
                }

                instacedValueGuiType.TriggerIndex = settingsItem.TriggerIndex;
                // The parent is the row container, so subtracting one starts the search at the row
                // just before this one.
                var contenItemIndex = instancedItem.transform.parent.GetSiblingIndex() - 1;
                for (var i = contenItemIndex; i >= 0; i--)
                {
                    var settingsEnumGUIType =
                        instancedItem.transform.parent.parent.GetChild(i).gameObject.GetComponentInChildren<SettingsEnumGUIType>();
                    if (settingsEnumGUIType == null || !settingsEnumGUIType.IsController)
                    {
                        continue;
                    }

                    settingsEnumGUIType.Action +=
                        instacedValueGuiType
                            .ShowHideSettingsItemOnPanel;
                    if (instacedValueGuiType.TriggerIndex != settingsEnumGUIType.CurrentSelectedIndex)
                    {
                        instancedItem.transform.parent.gameObject.SetActive(false);
                    }
                }
            }

            return instacedValueGuiType;
        }

        /// <summary>
        /// Does nothing unless the MultiUser page is presented. Int rows are filled by position, so
        /// that page must list connection port, broadcast port, file range min, file range max and
        /// max connection port in that order, and having fewer than five int rows throws
        /// IndexOutOfRangeException.
        /// </summary>
        public void RefreshMultiUserUi(MultiUserSettings settings)
        {
            if (!SettingsBase)
            {
                return;
            }
            if (_currentPresentedContainer != "MultiUser")
            {
                return;
            }
            var values = SettingsBase.SettingsItemsParent.GetComponentsInChildren<SettingsIntGUIType>(true);
            values[0].SetValue(settings.ConnectionPort, false);
            values[1].SetValue(settings.BroadCastPort, false);
            values[2].SetValue(settings.FileRangeMin, false);
            values[3].SetValue(settings.FileRangeMax, false);
            values[4].SetValue(settings.ConnectionPortMax, false);
        }

        /// <summary>
        /// Pairs exposed data items with existing rows by position and writes a value only where
        /// the keys match. For example, data A, B, C against rows A, C updates only A, because
        /// index 1 compares B with C and C is never reached.
        /// </summary>
        public void UpdateContentPageValues(ICategorySettingsContainer container)
        {
            if (!SettingsBase)
            {
                return;
            }
            var dataList = new List<ARESSettingsItem>();
            foreach (ARESSettingsItem kvp in container.SettingsRaw.Values)
            {
                if (kvp.IsExposed)
                {
                    dataList.Add(kvp);
                }
            }

            // Passing true includes inactive rows, so rows hidden by a controller enum still count
            // in the positional pairing.
            var guiItems = SettingsBase.SettingsItemsParent.GetComponentsInChildren<SettingsValueGUIType>(true);
            if (dataList.IsNullOrEmptyList() || guiItems.IsNullOrEmptyList())
            {
                return;
            }

            for (var i = 0; i < dataList.Count && i < guiItems.Length; i++)
            {
                if (guiItems[i].Key == dataList[i].Key)
                {
                    guiItems[i].Value = dataList[i].Value;
                }
            }
        }

        public void UpdateSelectionGUI(int rowIndex, MultiEnum value)
        {
            if (!SettingsBase)
            {
                return;
            }
            // rowIndex counts only multi-enum rows, inactive ones included, and an index past the
            // last one throws IndexOutOfRangeException.
            var multiEnumGuiItem = SettingsBase.SettingsItemsParent.GetComponentsInChildren<SettingsMultiEnumGUIType>(true)[rowIndex];
            multiEnumGuiItem.SetValue(value);
        }
    }

    /// <summary>
    /// Concrete controller for SettingsManager. Rebuilding a page also reapplies the multi-user
    /// blocker for the new category, using the last recorded session state.
    /// </summary>
    public class ARESSettingsGUIController : BaseSettingsGUIController<SettingsManager>
    {
        protected override SettingsGUIBehaviour<SettingsManager> SettingsBase { get; set; }

        public ARESSettingsGUIController(SettingMenuGUIProfile profile, SettingsGUIActions<SettingsManager> actions) : base(profile, actions)
        {
        }

        public override void InitializeContentPage(ICategorySettingsContainer container)
        {
            base.InitializeContentPage(container);
            UpdateMultiUserActiveState(IsMultiuserActive);
        }
    }

    /// <summary>
    /// Bundle of delegates through which the controller, the tab header and each row call back into
    /// the window.
    /// </summary>
    public class SettingsGUIActions<T> : CalriNiaGUIActions where T : BaseCalriNiaGUIMediator
    {
        public Action SaveAllSettings;
        public Action ResetAllSettings;
        public Action CachPreviousContent;
        public Action ApplyMultiUserSettings;
        public Action<ICategorySettingsContainer> SaveSettingsContainer;
        public Action<string> LoadSettingsContainer;
        public Action<ICategorySettingsContainer> ResetSettingsContainer;
        public Action<string, string, object, Type> SetSettingsValue;
    }

    /// <summary>
    /// Base for serialized containers that expose a settings GUI profile typed for T.
    /// </summary>
    [Serializable]
    public abstract class SettingsManagerGUIContainer<T> : BaseCalnoDexGUIContainer
        where T : BaseCalriNiaGUIMediator
    {
        public abstract ARESSettingsGUIProfile<T> SettingsProfile { get;}
    }

    /// <summary>
    /// Settings window behaviour that builds the action bundle, tracks the dirty flag, forwards
    /// multi-user state to the controller and places the skybox ground.
    /// </summary>
    public class SettingsManager : BaseSettingsWindow<SettingsManager>
    {
        [SerializeField]
        private List<SettingMenuGUIContainer> _guiContainers;
        [Inject]
        private SettingsIOMediator _settingsIOMediator;
        [Inject]
        private SkyboxMediator _skyboxMediator;
        private MultiUserService _multiuserService;
        /// <summary>
        /// Builds a new list on each read, casting every serialized container to the generic base
        /// type.
        /// </summary>
        protected override List<SettingsManagerGUIContainer<SettingsManager>> GUIContainers =>
            _guiContainers.ConvertAll(container => (SettingsManagerGUIContainer<SettingsManager>) container);

        /// <summary>
        /// Uses an as-cast, so this is null when the active controller is of another type.
        /// </summary>
        private ARESSettingsGUIController _settingMenuGUIController
            => _GUIElementGUIController as ARESSettingsGUIController;

        public SettingsGUIActions<SettingsManager> SettingsGUIActions => _settingsGUIActions;

        public bool IsDirty
        {
            get => _isDirty;
            set => _isDirty = value;
        }

        private SettingsGUIActions<SettingsManager> _settingsGUIActions;

        /// <summary>
        /// Reads values from the VirtualReality category and is created in Initialize before any
        /// floor height lookup.
        /// </summary>
        private AresSettingSerializer _floorHeightSerializer;
        #region GUI Element

        public override CalriNiaGUIActions SetGuiActions()
        {
            // A new bundle is created on each call and stored, so SettingsGUIActions returns the
            // most recent one.
            _settingsGUIActions = new SettingsGUIActions<SettingsManager>();
            _settingsGUIActions.CloseGUI = Gui_Close;
            _settingsGUIActions.SaveAllSettings = Gui_SaveAll;
            _settingsGUIActions.ResetAllSettings = Gui_Reset;
            _settingsGUIActions.SaveSettingsContainer = Gui_Save;
            _settingsGUIActions.LoadSettingsContainer = Gui_Load;
            _settingsGUIActions.SetSettingsValue = Gui_SetValue;
            _settingsGUIActions.ApplyMultiUserSettings = Gui_ApplySettings;
            return _settingsGUIActions;
        }

        private void Gui_ApplySettings()
        {
            Debug.Log("MultiUser Settings applied!");
        }

        public override void OpenGUI()
        {
            // The session state must be set before base.OpenGUI so the blocker computed at page
            // build reflects it. This depends on _multiuserService having been fetched in
            // Initialize.
            _settingMenuGUIController.IsMultiuserActive = _multiuserService.IsInSession;
            base.OpenGUI();
        }

        #endregion

        #region Lifecycle

        public override void Initialize()
        {
            // The steps run in this order: subscribe to provider changes, create the floor height
            // serializer, fetch the multi-user service, apply or defer the floor height, and only
            // then run base initialization.
            base.SettingsProvider.SettingsDataChanged += SettingsProvider_SettingsChangedByUser;
            _floorHeightSerializer = new AresSettingSerializer(SettingCategory.VirtualReality.Id, _settingsIOMediator);

            // Subscribe to MultiUser Service
            GetMultiUserService();

            // Default Values
            GetSettings();
            
            base.Initialize();
        }

        #endregion

        #region Default Values
        private void GetSettings()
        {
            // If settings are already initialized the floor height is applied at once, otherwise
            // it waits until SettingsInitialized fires.
            if (IsSettingsInitialized)
            {
                ApplyVrFloorHeightSetting();
                return;
            }
            SettingsInitialized += Settings_Initialized;
        }

        private void Settings_Initialized()
        {
            ApplyVrFloorHeightSetting();
        }

        private void ApplyVrFloorHeightSetting()
        {
            // Falls back to 0 when nothing is stored. The value is remapped with the bounds 0 to 1
            // and -4 to 4, and the result becomes the ground's world Y, with X and Z set to 0.
            var skyboxGroundFloorHeight = _floorHeightSerializer.GetFloatData(SettingCategory.VirtualReality.SKYBOX_GROUND_HEIGHT, 0f);
            var mappedValue = TweenUtil.LerpMinMaxValuePair(skyboxGroundFloorHeight, 0, 1, -4f, 4f);
            _skyboxMediator.Ground.transform.position = VectorUtil.SetY(Vector3.zero, mappedValue);
        }
        #endregion

        #region multiuser
        private void GetMultiUserService()
        {
            // Casting to the concrete MultiUserService throws InvalidCastException if a different
            // ICalriNiaMultiUserService implementation is returned.
            _multiuserService = (MultiUserService) Application.GetService<ICalriNiaMultiUserService>(null, true);
            _multiuserService.ConnectionStateChanged += MultiUser_ConnectionStateChanged;
        }

        private void MultiUser_ConnectionStateChanged(ConnectionState state)
        {
            // The reported state is ignored and IsInSession is read instead, so the blocker
            // follows session membership.
            _GUIElementGUIController.UpdateMultiUserActiveState(_multiuserService.IsInSession);
        }

        private void SettingsProvider_SettingsChangedByUser(IParsedSettingsContainer container, bool markAsDirty)
        {
            // The dirty flag is set here only when markAsDirty is true and is never cleared here.
            if (markAsDirty)
            {
                _isDirty = true;
            }
            if (!container.IsMultiUserSettings)
            {
                return;
            }
            // The five port values are read by key and unboxed with (int), so each must box an
            // int. The controller then updates the GUI only while the MultiUser page is shown.
            var newSettingValues = new MultiUserSettings
            {
                ConnectionPort = (int) container.Settings["ConnectionPort"],
                ConnectionPortMax = (int) container.Settings["MaxPortMultiInstances"],
                BroadCastPort = (int) container.Settings["BroadcastPort"],
                FileRangeMin = (int) container.Settings["MinSharingPort"],
                FileRangeMax = (int) container.Settings["MaxSharingPort"]
            };
            _GUIElementGUIController.RefreshMultiUserUi(newSettingValues);
        }

        #endregion
        protected override void OnDestroy()
        {
            // Removes the provider subscription made in Initialize, and the null check covers a
            // provider that is absent at destruction.
            if (base.SettingsProvider != null)
            {
                base.SettingsProvider.SettingsDataChanged -= SettingsProvider_SettingsChangedByUser;
            }
        }

        public bool GetShowWelcomePanel() => base.SettingsProvider.GetShowWelcomePanel();

        public void SetShowWelcomePanel(bool showWelcomePanel)
        {
            base.SettingsProvider.SetShowWelcomePanel(showWelcomePanel);
        }

        public void SetShowVersionChecker(bool isShowOnStart)
        {
            base.SettingsProvider.SetShowVersionChecker(isShowOnStart);
        }

        public void SetLastAvailableAppVersion(string lastAvailableVersion)
        {
            base.SettingsProvider.SetLastAvailableAppVersion(lastAvailableVersion);
        }
    }
}
