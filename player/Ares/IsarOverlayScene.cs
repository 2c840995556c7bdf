using System.Collections.Generic;
using CalriNia.ARES.Systems.IsarIntegration;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The Isar overlay window's prefab (035 Windows_IsarComponents_Installer's IsarOverlayWindowPrefab, opened in Isar mode) as its
    /// art holds it: the live stream and XR live stream tabs (the window reads both when it shows the stream status), the window's
    /// animator (its full-screen states) and the tab button's caption.
    /// </summary>
    public static class IsarOverlayScene
    {
        /// <summary>The tabs: their mediator and the GUI controller their panel container names.</summary>
        static readonly (IsarOverlayTabType type, System.Type mediator, System.Type controller)[] Tabs =
        {
            (IsarOverlayTabType.LiveStream, typeof(IsarOverlayLiveStreamHandler), typeof(IsarOverlayLiveStreamHandlerGUIController_Isar)),
            (IsarOverlayTabType.LiveXRStream, typeof(IsarXROverlayLiveStreamHandler), typeof(IsarOverlayLiveXRStreamHandlerGUIController_Isar)),
        };

        public static void Build(IEnumerable<MonoInstaller> installers)
        {
            foreach (var installer in installers)
            {
                if (!(installer is Windows_IsarComponents_Installer isar)) continue;
                var handler = isar.IsarOverlayWindowPrefab;
                var tabs = new List<IsarOverlayWindowTabsContainer>();
                foreach (var (type, mediatorType, controller) in Tabs)
                {
                    var tab = (IsarOverlayTabMediator)SceneTools.Child(type.ToString(), handler.gameObject).AddComponent(mediatorType);
                    SerializedData.Set(tab, "_isarOverlayDefinition", new IsarOverlayTabDefinitionContainer { Type = type });
                    var profile = ScriptableObject.CreateInstance<IsarOverlayLiveStreamHandlerGUIProfile>();
                    GuiScene.Fill(profile, null, 0);
                    var container = new IsarOverlayPanelHandlerGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
                    SerializedData.Set(container, "_GUIController", new Microsoft.MixedReality.Toolkit.Utilities.SystemType(controller));
                    SerializedData.Set(container, "_GUIProfile", profile);
                    SerializedData.Set(tab, "_GUIContainers", new List<IsarOverlayPanelHandlerGUIContainer> { container });
                    tabs.Add(SerializedData.Set(new IsarOverlayWindowTabsContainer(), "_tabMediator", tab));
                }
                SerializedData.Set(handler, "_tabContainers", tabs);
                var window = GuiScene.Profile<IsarOverlayWindowHandlerGUIProfile>(handler);
                window.Window.gameObject.AddComponent<Animator>();
                SerializedData.Set(window.TabButton, "_text", SceneTools.Child("Text", window.TabButton.gameObject).AddComponent<TMPro.TextMeshProUGUI>());
            }
        }
    }
}
