using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.LicenseManagement;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The licence window as the scene holds it: LicenseMenuManager's GUI container with the detachable window prefab (the
    /// licence state text and the QR-code, access-token and release buttons, which its data bindings drive).
    /// </summary>
    public static class LicenceWindowScene
    {
        /// <param name="sceneComponent">The scene's object of a type (the one already in the scene, else made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var prefab = Engine.CreatePrefab("LicenseWindow");
            SceneTools.DetachableWindow(prefab);
            var window = prefab.AddComponent<LicenseWindow>();
            SerializedData.Set(window, "_licenseStatusTextField", SceneTools.Child("LicenseStatus", prefab).AddComponent<TextMeshProUGUI>());
            foreach (var button in new[] { "_qrCodeButton", "_readAccessTokenButton", "_releaseButton" })
                SerializedData.Set(window, button, SceneTools.Button(button.Trim('_'), prefab).gameObject);

            var profile = ScriptableObject.CreateInstance<LicenseMenuGUIProfile>();
            profile.LicenseWindowPrefab = window;
            var container = new LicenseMenuGUIContainer
            {
                _GUIController = new SystemType(typeof(LicenseMenuController)), _GUIProfile = profile,
                GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters(),
            };
            SerializedData.Set(sceneComponent(typeof(LicenseMenuManager)), "_guiContainers", new List<LicenseMenuGUIContainer> { container });
        }
    }
}
