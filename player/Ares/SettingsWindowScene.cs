using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.Isar.Native;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The application settings window as the scene holds it: SettingsManager's GUI container with its profile (the detachable
    /// window with the category tabs' header, the content area and the save and reset buttons; a tab, a content page, a row,
    /// a row label and the value widgets of bool, int, string and enumeration settings) and the notification assets of its questions (reset,
    /// unsaved changes on close, no user settings found).
    /// </summary>
    public static class SettingsWindowScene
    {
        /// <param name="sceneComponent">The scene's object of a type (the one already in the scene, else made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var settings = (SettingsManager)sceneComponent(typeof(SettingsManager));

            var window = Engine.CreatePrefab("SettingsWindow");
            window.AddComponent<RectTransform>();
            SceneTools.DetachableWindow(window);
            var element = window.AddComponent<SettingMenuGUIElement>();
            var header = Rect("Header", window);
            var flatHeader = header.gameObject.AddComponent<SettingsMenuFlatHeader>();
            flatHeader.Content = Rect("Tabs", header.gameObject);
            // The stream types the VR and AR tabs (the last two) are offered for: the head-sets the player sets up
            // (AresStartOptions.HeadsetSetups), a Meta Quest 3 streaming as an OpenXR device and a HoloLens 2.
            SerializedData.Set(flatHeader, "_vrSupportedTypes", new List<StreamType> { new StreamType { StreamExtendedReality = IsarDeviceType.OpenXR, SupportedDeviceModel = DeviceModel.MetaQuest3 } });
            SerializedData.Set(flatHeader, "_arSupportedTypes", new List<StreamType> { new StreamType { StreamExtendedReality = IsarDeviceType.HoloLens2, SupportedDeviceModel = DeviceModel.HoloLens_2 } });
            element.SettingsHeaderParent = header;
            element.SettingsItemsParent = Rect("Items", window);
            element.Blocker = Rect("Blocker", window);
            element.SaveButton = SceneTools.Button("Save", window);
            element.ResetButton = SceneTools.Button("Reset", window);
            foreach (var button in new[] { element.SaveButton, element.ResetButton }) button.gameObject.AddComponent<BoxCollider>();

            var tab = Engine.CreatePrefab("ConfigTab");
            var configTab = tab.AddComponent<ConfigTab>();
            SerializedData.Set(configTab, "_label", Label("Label", tab));
            configTab.HighlightedBackground = SceneTools.Child("Highlight", tab);
            SceneTools.Child("Button", tab).AddComponent<Interactable>();

            var label = Engine.CreatePrefab("SettingsLabel");
            label.AddComponent<SettingsUiLabel>().TitleLabel = Label("Title", label);

            var profile = ScriptableObject.CreateInstance<SettingMenuGUIProfile>();
            profile.name = "Settings Menu GUI Profile";
            SerializedData.Set(profile, "settingMenuGUIElement", element);
            profile.ConfigTabHeader = tab;
            profile.ConfigPage = Engine.CreatePrefab("ConfigPage");
            profile.ConfigPage.AddComponent<RectTransform>();
            profile.SettingItemContainer = Row("SettingItem");
            profile.SettingItemContainerForToolCustomization = Row("SettingItemToolCustomization");
            profile.SettingsLabelPrefab = label;
            // A custom item (a page of its own, e.g. the VR one) has its own prefab: its type's entry is a blank widget.
            SerializedData.Set(profile, "_settingValueGUITypes", new List<SettingsValueGUIType>
                { BoolWidget(), IntWidget(), StringWidget(), EnumWidget(), Engine.CreatePrefab("SettingsCustom").AddComponent<SettingsCustomGUIType>() });

            var container = new SettingMenuGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
            SerializedData.Set(container, "_GUIController", new SystemType(typeof(ARESSettingsGUIController)));
            SerializedData.Set(container, "_gUIProfile", profile);
            SerializedData.Set(settings, "_guiContainers", new List<SettingMenuGUIContainer> { container });

            // The questions' assets with their buttons: reset (confirm, decline), unsaved changes on close (save, discard, cancel),
            // no user settings found (acknowledge).
            settings.ResetButtonNotification = SceneTools.Notification<ARESConfirmationNotificationContainer>(2);
            settings.CloseButtonNotification = SceneTools.Notification<ARESCancelConfirmationNotificationContainer>(3);
            settings.LoadFailedNotification = SceneTools.Notification<ARESAcknowledgementNotificationContainer>(1);
        }

        /// <summary>A bool setting's widget: a check-mark toggle.</summary>
        internal static SettingsValueGUIType BoolWidget()
        {
            var widget = Engine.CreatePrefab("SettingsBool");
            widget.AddComponent<Interactable>();
            SceneTools.CheckmarkToggle("Toggle", widget);
            return widget.AddComponent<SettingsBoolGUIType>();
        }

        /// <summary>An int setting's widget: a number input field.</summary>
        static SettingsValueGUIType IntWidget()
        {
            var widget = Engine.CreatePrefab("SettingsInt");
            var input = SceneTools.Child("Input", SceneTools.Child("InputArea", widget)).AddComponent<TMP_InputField>();
            var intWidget = widget.AddComponent<SettingsIntGUIType>();
            intWidget.InputReceiver = input;
            return intWidget;
        }

        /// <summary>A string setting's widget: a text input field, and the text shown in its place while the setting is not
        /// editable (each under a parent of its own, which the widget shows or hides).</summary>
        static SettingsValueGUIType StringWidget()
        {
            var widget = Engine.CreatePrefab("SettingsString");
            SceneTools.Child("Input", SceneTools.Child("InputArea", widget)).AddComponent<TMP_InputField>();
            SceneTools.Child("Text", SceneTools.Child("TextArea", widget)).AddComponent<TextMeshProUGUI>();
            return widget.AddComponent<SettingsStringGUIType>();
        }

        /// <summary>An enumeration setting's widget: a drop-down of its choices (the language's also switches the app's language: the
        /// widget is injected when the window instantiates it).</summary>
        static SettingsValueGUIType EnumWidget()
        {
            var widget = Engine.CreatePrefab("SettingsEnum");
            var enumWidget = widget.AddComponent<SettingsEnumGUIType>();
            enumWidget.RegularDropdown = SceneTools.Child("DropDown", widget).AddComponent<CalriNia.ARES.GlobalGUI.DropDowns.CanvasRegularDropDown>();
            GuiPrefabs.DropDowns(widget);
            widget.AddComponent<Zenject.ZenAutoInjecter>();
            return enumWidget;
        }

        /// <summary>A row of the content page: label and value side by side.</summary>
        internal static SettingsUiRect Row(string name)
        {
            var row = Engine.CreatePrefab(name);
            row.AddComponent<RectTransform>();
            row.AddComponent<HorizontalLayoutGroup>();
            return row.AddComponent<SettingsUiRect>();
        }

        internal static GameObject Label(string name, GameObject parent)
        {
            var label = SceneTools.Child(name, parent);
            label.AddComponent<TextMeshProUGUI>();
            label.AddComponent<LocalizeStringEvent>();
            return label;
        }

        internal static RectTransform Rect(string name, GameObject parent) => SceneTools.Child(name, parent).AddComponent<RectTransform>();
    }
}
