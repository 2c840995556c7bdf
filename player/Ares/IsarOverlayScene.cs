using System.Collections.Generic;
using CalriNia.ARES.Systems.IsarIntegration;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The Isar overlay window's prefab (035 Windows_IsarComponents_Installer's IsarOverlayWindowPrefab, opened in Isar mode) as its
    /// art holds it: the live stream and XR live stream tabs (the window reads both when it shows the stream status) with their
    /// panels (the XR view shown for the player's head-sets), the window's animator (its full-screen states), the tab button's
    /// caption and the language drop-down's choices (a locale each, its flag a blank placeholder).
    /// </summary>
    public static class IsarOverlayScene
    {
        /// <summary>The tabs: their mediator, the GUI controller their panel container names and the panel its profile holds.</summary>
        static readonly (IsarOverlayTabType type, System.Type mediator, System.Type controller, System.Type panel)[] Tabs =
        {
            (IsarOverlayTabType.LiveStream, typeof(IsarOverlayLiveStreamHandler), typeof(IsarOverlayLiveStreamHandlerGUIController_Isar), typeof(IsarOverlayLiveStreamHandlerPanel)),
            (IsarOverlayTabType.LiveXRStream, typeof(IsarXROverlayLiveStreamHandler), typeof(IsarOverlayLiveXRStreamHandlerGUIController_Isar), typeof(IsarXROverlayLiveStreamHandlerPanel)),
        };

        public static void Build(IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
            {
                if (!(installer is Windows_IsarComponents_Installer isar)) continue;
                var handler = isar.IsarOverlayWindowPrefab;
                var tabs = new List<IsarOverlayWindowTabsContainer>();
                foreach (var (type, mediatorType, controller, panel) in Tabs)
                {
                    var tab = (IsarOverlayTabMediator)SceneTools.Child(type.ToString(), handler.gameObject).AddComponent(mediatorType);
                    SerializedData.Set(tab, "_isarOverlayDefinition", new IsarOverlayTabDefinitionContainer { Type = type });
                    var profile = ScriptableObject.CreateInstance<IsarOverlayLiveStreamHandlerGUIProfile>();
                    SerializedData.Set(profile, "_panel", GuiPrefabs.Prefab(panel.Name, panel).GetComponent(panel));
                    GuiScene.Fill(profile, null, 0);
                    var container = new IsarOverlayPanelHandlerGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
                    SerializedData.Set(container, "_GUIController", new Microsoft.MixedReality.Toolkit.Utilities.SystemType(controller));
                    SerializedData.Set(container, "_GUIProfile", profile);
                    SerializedData.Set(tab, "_GUIContainers", new List<IsarOverlayPanelHandlerGUIContainer> { container });
                    tabs.Add(SerializedData.Set(new IsarOverlayWindowTabsContainer(), "_tabMediator", tab));
                }
                SerializedData.Set(handler, "_tabContainers", tabs);
                // The head-sets the player sets up (AresStartOptions.HeadsetSetups) show their XR view.
                SerializedData.Set(handler, "_supportedDeviceModel", DeviceModel.HoloLens_2 | DeviceModel.MetaQuest3);
                var languages = new List<IsarOverlayLanguageDeterminationContainer>();
                foreach (var code in LocalizationScene.Codes)
                    languages.Add(new IsarOverlayLanguageDeterminationContainer { Language = code, LanguageFlag = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero) });
                SerializedData.Set(handler, "_languageContainers", languages);
                var window = GuiScene.Profile<IsarOverlayWindowHandlerGUIProfile>(handler);
                window.Window.gameObject.AddComponent<Animator>();
                SerializedData.Set(window.TabButton, "_text", SceneTools.Child("Text", window.TabButton.gameObject).AddComponent<TMPro.TextMeshProUGUI>());
            }
        }
    }
}
