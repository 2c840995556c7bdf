using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.WelcomePanel;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Components;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The welcome panel as the scene holds it: WelcomePanelMediator's GUI container with the panel prefab (its demo and
    /// licensed sections with their buttons, title, version and the "show at start" toggle) and the loading indicator shown
    /// until the app is ready.
    /// </summary>
    public static class WelcomePanelScene
    {
        /// <param name="sceneComponent">The scene's object of a type (the one already in the scene, else made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var welcome = (WelcomePanelMediator)sceneComponent(typeof(WelcomePanelMediator));

            var prefab = Engine.CreatePrefab("WelcomePanel");
            prefab.AddComponent<RectTransform>();
            var panel = prefab.AddComponent<CalriNia.ARES.Systems.WelcomePanel.WelcomePanel>();
            var demo = SceneTools.Child("DemoSection", prefab);
            var licensed = SceneTools.Child("LicensedSection", prefab);
            SerializedData.Set(panel, "_demoSection", demo);
            SerializedData.Set(panel, "_licensedSection", licensed);
            foreach (var (field, section) in new[] { ("_importModelButtonDemo", demo), ("_openSessionWindowButtonDemo", demo), ("_activateLicenseButton", demo),
                         ("_importModelButtonLicensed", licensed), ("_openSessionWindowButtonLicensed", licensed), ("_loadSceneButton", licensed), ("_closeButton", prefab) })
                SerializedData.Set(panel, field, SceneTools.Button(field.Trim('_'), section));
            var title = SceneTools.Child("Title", prefab);
            title.AddComponent<TextMeshProUGUI>();
            SerializedData.Set(panel, "_localizedTitleLabel", title.AddComponent<LocalizeStringEvent>());
            SerializedData.Set(panel, "_versionLabel", SceneTools.Child("Version", prefab).AddComponent<TextMeshProUGUI>());
            SerializedData.Set(panel, "_showWelcomePanelAtStartToggle", SceneTools.CheckmarkToggle("ShowAtStart", prefab));

            var profile = ScriptableObject.CreateInstance<WelcomePanelProfile>();
            profile.Prefab = panel;
            var container = new WelcomePanelContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
            SerializedData.Set(container, "_guiController", new SystemType(typeof(WelcomePanelController)));
            SerializedData.Set(container, "_profile", profile);
            SerializedData.Set(welcome, "_GUIContainers", new List<WelcomePanelContainer> { container });

            var loading = SceneTools.Child("LoadingIndicator", welcome.gameObject);
            loading.SetActive(false);
            SerializedData.Set(welcome, "_loadingIndicator", loading);
        }
    }
}
