using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.Notifications;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The hand-menu settings window (the hand menu's quick-tools entry) as the scene holds it, laid out as the application
    /// settings window (<see cref="SettingsWindowScene"/>): HandMenuSettingsGUIMediator's GUI container with the detachable
    /// window (the hand menu's flat header, content area, save and reset buttons), its tab, page, row and label prefabs and the
    /// bool and tool-mode widgets (the quick-access tools' drop-downs), and the notification assets of its questions.
    /// </summary>
    public static class HandMenuSettingsScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var settings = (HandMenuSettingsGUIMediator)sceneComponent(typeof(HandMenuSettingsGUIMediator));

            var window = Engine.CreatePrefab("HandMenuSettingsWindow");
            window.AddComponent<RectTransform>();
            SceneTools.DetachableWindow(window);
            var element = window.AddComponent<HandMenuSettingsGUIElement>();
            var header = SettingsWindowScene.Rect("Header", window);
            header.gameObject.AddComponent<HandMenuFlatHeader>().Content = SettingsWindowScene.Rect("Tabs", header.gameObject);
            element.SettingsHeaderParent = header;
            element.SettingsItemsParent = SettingsWindowScene.Rect("Items", window);
            element.Blocker = SettingsWindowScene.Rect("Blocker", window);
            element.SaveButton = SceneTools.Button("Save", window);
            element.ResetButton = SceneTools.Button("Reset", window);

            var tab = Engine.CreatePrefab("HandMenuConfigTab");
            var configTab = tab.AddComponent<ConfigTab>();
            SerializedData.Set(configTab, "_label", SettingsWindowScene.Label("Label", tab));
            configTab.HighlightedBackground = SceneTools.Child("Highlight", tab);
            SceneTools.Child("Button", tab).AddComponent<Interactable>();
            var label = Engine.CreatePrefab("HandMenuSettingsLabel");
            label.AddComponent<SettingsUiLabel>().TitleLabel = SettingsWindowScene.Label("Title", label);

            var profile = ScriptableObject.CreateInstance<HandMenuSettingsGUIProfile>();
            profile.name = "HandMenu Settings GUI Profile";
            SerializedData.Set(profile, "_handMenuSettingsGUIElement", element);
            profile.ConfigTabHeader = tab;
            profile.ConfigPage = Engine.CreatePrefab("HandMenuConfigPage");
            profile.ConfigPage.AddComponent<RectTransform>();
            profile.SettingItemContainer = SettingsWindowScene.Row("HandMenuSettingItem");
            profile.SettingItemContainerForToolCustomization = SettingsWindowScene.Row("HandMenuSettingItemToolCustomization");
            profile.SettingsLabelPrefab = label;
            SerializedData.Set(profile, "_settingValueGUITypes", new List<SettingsValueGUIType> { SettingsWindowScene.BoolWidget(), ModesWidget() });

            var container = new HandMenuSettingsGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
            SerializedData.Set(container, "_GUIController", new SystemType(typeof(HandMenuSettingsGUIController)));
            SerializedData.Set(container, "_gUIProfile", profile);
            SerializedData.Set(settings, "_guiContainers", new List<HandMenuSettingsGUIContainer> { container });

            settings.ResetButtonNotification = SceneTools.Notification<ARESConfirmationNotificationContainer>(2);
            settings.CloseButtonNotification = SceneTools.Notification<ARESCancelConfirmationNotificationContainer>(3);
            settings.LoadFailedNotification = SceneTools.Notification<ARESAcknowledgementNotificationContainer>(1);
            settings.SimilarModeActivationFailedNotification = SceneTools.Notification<ARESAcknowledgementNotificationContainer>(1);
            settings.EmptyHandAttachmentModeNotification = SceneTools.Notification<ARESAcknowledgementNotificationContainer>(1);
        }

        /// <summary>A tool-mode row's widget (multi-enum): a drop-down of the row's tools per slot, three slots (the menu's buttons in
        /// their order; injected when the window instantiates it, as its drop-downs are).</summary>
        static SettingsValueGUIType ModesWidget()
        {
            var widget = Engine.CreatePrefab("SettingsMultiEnum");
            var modes = widget.AddComponent<SettingsMultiEnumGUIType>();
            for (int slot = 0; slot < 3; slot++)
                modes.RegularDropdowns.Add(SceneTools.Child("DropDown" + slot, widget).AddComponent<CalriNia.ARES.GlobalGUI.DropDowns.CanvasRegularDropDown>());
            GuiPrefabs.DropDowns(widget);
            // Each list has room for all of a row's tools (nine at most).
            foreach (var list in widget.GetComponentsInChildren<CalriNia.ARES.GlobalGUI.ScrollableLists.ScrollableList>(true))
                ((RectTransform)SerializedData.Get(list, "_contentField")).sizeDelta = new Vector2(100, 90);
            widget.AddComponent<Zenject.ZenAutoInjecter>();
            return modes;
        }
    }
}
