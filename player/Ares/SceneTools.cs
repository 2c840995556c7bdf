using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.VirtualKeyboard;
using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.ARES.Systems.ViewDistance;
using Microsoft.MixedReality.Toolkit.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES scene's objects that no installer field names, with the inspector values their scene file would hold: the
    /// application menu's log-saving button (PlayerLogSaverMediator, bound for injection as the scene's Zenject binding does) and
    /// link opener (URLOpener), the view-distance mediator with its clipping-sphere prefab, the keyboard mediator with the virtual
    /// keyboard prefab, the user account panel, the undo/redo front (UndoRedoMediator) and the HUD with its toast; with the 035
    /// installers also the about window and the inspector values of installer-named objects that the tools use (the URP assets of
    /// RenderPipelineRuntimeController, the version check's URL). They start inactive and wake with the scene, after the
    /// SceneContext has injected them.
    /// </summary>
    public static class SceneTools
    {
        /// <summary>The keys of the virtual keyboard prefab: value, second (symbol) value, kind.</summary>
        static readonly (string value, string additional, KeyType type)[] Keys =
        {
            ("q", "1", KeyType.Character), ("w", "2", KeyType.Character), ("e", "3", KeyType.Character), ("a", "@", KeyType.Character),
            ("s", "/", KeyType.Character), ("d", "-", KeyType.Character), ("Shift", "", KeyType.Shift), ("?123", "", KeyType.AdditionalSymbols),
            ("Space", "", KeyType.Space), ("Backspace", "", KeyType.Backspace), ("Enter", "", KeyType.Enter),
        };

        /// <param name="sceneComponent">The scene's object holding a component of the type (made once), for the references
        /// the tools' inspectors hold.</param>
        public static void Build(SceneContext sceneContext, GameObject sceneRoot, List<GameObject> sceneObjects, Func<Type, Component> sceneComponent)
        {
            var tools = new GameObject("Tools");
            tools.SetActive(false);
            tools.transform.SetParent(sceneRoot.transform, false);
            sceneObjects.Add(tools);

            // Application menu: "save log" and the link buttons.
            var logSaver = Child("PlayerLogSaver", tools).AddComponent<PlayerLogSaverMediator>();
            var saveLog = Child("SaveLogButton", logSaver.gameObject);
            saveLog.AddComponent<UnityEngine.UI.Button>();
            saveLog.AddComponent<SaveLogButton>();
            sceneContext.PreInstall += () => sceneContext.Container.Bind<PlayerLogSaverMediator>().FromInstance(logSaver);
            Child("URLOpener", tools).AddComponent<URLOpener>();

            // View distance: the clipping sphere spawned under the camera's parent while no remote device streams.
            var viewDistancePrefab = Engine.CreatePrefab("ViewDistanceClipping");
            var sphere = Child("ClippingSphere", viewDistancePrefab);
            sphere.AddComponent<MeshFilter>();
            sphere.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = "ViewDistancePulse" };
            sphere.AddComponent<ViewDistancePulseShaderHandler>();
            var clipping = viewDistancePrefab.AddComponent<ViewDistanceClippingManager>();
            SerializedData.Set(clipping, "_sphereClipping", sphere);
            SerializedData.Set(clipping, "_scaleFactor", 15f);
            var viewDistance = Child("ViewDistanceMediator", tools).AddComponent<ViewDistanceMediator>();
            SerializedData.Set(viewDistance, "_viewDistancePrefab", viewDistancePrefab);

            // Keyboards: the mediator spawns the virtual keyboard prefab for VirtualKeyboard.
            var keyboardPrefab = Engine.CreatePrefab("ARESVirtualKeyboard");
            var manager = keyboardPrefab.AddComponent<KeyboardManager>();
            keyboardPrefab.AddComponent<ARESVirtualKeyboard>().KeyboardManager = manager;
            foreach (var (value, additional, type) in Keys)
            {
                var key = Button("Key " + value, keyboardPrefab).gameObject;
                var label = Child("Label", key);
                var script = key.AddComponent<KeyButtonScript>();
                script.keyType = type;
                script.keyValue = value;
                script.keyAdditionalValue = additional;
                script.targetTextKey = label.AddComponent<TextMeshProUGUI>();
            }
            var keyboards = Child("ARESKeyboardMediator", tools).AddComponent<ARESKeyboardMediator>();
            SerializedData.Set(keyboards, "_aresVirtualKeyboard", keyboardPrefab.GetComponent<ARESVirtualKeyboard>());

            // The user account panel: the current user's name and an editable display name with confirm and reset buttons.
            var accountPanelPrefab = Engine.CreatePrefab("UserAccountPanel");
            DetachableWindow(accountPanelPrefab); // the hand menu's user menu
            var accountPanel = accountPanelPrefab.AddComponent<CalriNia.ARES.Systems.UserManagement.UserAccountPanel>();
            SerializedData.Set(accountPanel, "_userNameTextField", Child("UserName", accountPanelPrefab).AddComponent<TextMeshProUGUI>());
            SerializedData.Set(accountPanel, "_displayNameInputField", Child("DisplayName", accountPanelPrefab).AddComponent<TMP_InputField>());
            foreach (var (field, name) in new[] { ("_confirmButtonAction", "Confirm"), ("_resetButtonAction", "Reset") })
                SerializedData.Set(accountPanel, field, Button(name, accountPanelPrefab));
            SerializedData.Set(accountPanel, "_successfulDisplayNameChangeContainer",
                ScriptableObject.CreateInstance<CalriNia.ARES.Systems.Notifications.ARESAcknowledgementNotificationContainer>());
            var accountProfile = ScriptableObject.CreateInstance<CalriNia.ARES.Systems.UserManagement.UserManagementGUIProfile>();
            accountProfile.UserAccountPanel = accountPanelPrefab;
            var accountContainer = new CalriNia.ARES.Systems.UserManagement.ARESUserManagementGUIContainer
            {
                _GUIController = new Microsoft.MixedReality.Toolkit.Utilities.SystemType(typeof(CalriNia.ARES.Systems.UserManagement.UserManagementGUIController)),
                _GUIProfile = accountProfile,
                GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters(),
            };
            var account = Child("UserManagementGUIMediator", tools).AddComponent<CalriNia.ARES.Systems.UserManagement.UserManagementGUIMediator>();
            SerializedData.Set(account, "_GUIContainers", new List<CalriNia.ARES.Systems.UserManagement.ARESUserManagementGUIContainer> { accountContainer });
            SerializedData.Set(account, "_userManagementHandler", sceneComponent(typeof(CalriNia.Services.UserManagementService.UserManagementMediator)));
            SerializedData.Set(account, "_keyboardMediator", keyboards);

            // The undo/redo front of the user actions history.
            Child("UndoRedoMediator", tools).AddComponent<UndoRedoMediator>();

            // The HUD (035 HudNotification): its text and the world-space toast the app's toasts show on (hidden until one shows).
            var hud = Child("HudNotification", tools).AddComponent<HudNotification>();
            SerializedData.Set(hud, "_hudText", Child("HudText", hud.gameObject).AddComponent<TextMeshPro>());
            hud.ToastMessageWorldspace = Child("Toast", hud.gameObject).AddComponent<ToastMessageWorldspace>();
            SerializedData.Set(hud.ToastMessageWorldspace, "_messageText", Child("Message", hud.ToastMessageWorldspace.gameObject).AddComponent<TextMeshPro>());
            hud.ToastMessageWorldspace.gameObject.SetActive(false);
        }

        /// <summary>Registers the tools as the scene's objects of their types, which the installers' inspector fields name too
        /// (the scene holds one view-distance mediator and one undo/redo front).</summary>
        public static void Register(GameObject sceneRoot, Dictionary<Type, Component> sceneComponents)
        {
            foreach (var tool in sceneRoot.transform.Find("Tools").GetComponentsInChildren<MonoBehaviour>(true))
                sceneComponents.TryAdd(tool.GetType(), tool);
        }

        /// <summary>Makes a window prefab detachable from the hand menu (its first GUI element, as the hand menu takes it), with
        /// the title bar's buttons: detach, attach back, close.</summary>
        internal static void DetachableWindow(GameObject window)
        {
            var detachable = window.AddComponent<CalriNia.VeldeLin.Core.GUI.DetachableMenu>();
            foreach (var (name, button, action) in new[] { ("Detach", "_detachButton", "_detachButtonAction"), ("Attach", "_attachButton", "_attachButtonAction"), ("Close", null, "_closeButtonAction") })
            {
                var buttonAction = Button(name, window);
                if (button != null) SerializedData.Set(detachable, button, buttonAction.gameObject);
                SerializedData.Set(detachable, action, buttonAction);
            }
        }

        /// <summary>A button of a GUI prefab: an MRTK interactable with the CalriNia action the GUI elements hook.</summary>
        internal static CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction Button(string name, GameObject parent)
        {
            var button = Child(name, parent);
            button.AddComponent<Interactable>();
            return button.AddComponent<CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction>();
        }

        /// <summary>A notification (question) asset with its buttons, whose answers the scripts hook.</summary>
        internal static T Notification<T>(int buttons) where T : CalriNia.ARES.Systems.Notifications.BaseARESNotificationContainer
        {
            var notification = ScriptableObject.CreateInstance<T>();
            notification.ButtonContainer = new CalriNia.ARES.Systems.Notifications.ARESNotificationButtonContainer[buttons];
            for (int i = 0; i < buttons; i++) notification.ButtonContainer[i] = new CalriNia.ARES.Systems.Notifications.ARESNotificationButtonContainer();
            return notification;
        }

        /// <summary>A check-mark toggle of a GUI prefab (its own interactable).</summary>
        internal static CalriNia.ARES.GlobalGUI.Toggles.CheckmarkToggle CheckmarkToggle(string name, GameObject parent)
        {
            var toggle = Child(name, parent);
            var checkmark = toggle.AddComponent<CalriNia.ARES.GlobalGUI.Toggles.CheckmarkToggle>();
            SerializedData.Set(checkmark, "_interactable", toggle.AddComponent<Interactable>());
            SerializedData.Set(checkmark, "_checkmark", Child("Checkmark", toggle));
            return checkmark;
        }

        internal static GameObject Child(string name, GameObject parent)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>The tools that use objects the 035 installers name (the licensing service, the render-pipeline controller,
        /// the version check): built, after <see cref="Build"/>, when the installers install the scene.</summary>
        public static void BuildForInstallers(AresStartOptions options, GameObject sceneRoot, Func<Type, Component> sceneComponent)
        {
            var tools = sceneRoot.transform.Find("Tools").gameObject;
            // The about window: version and licence state (demo or full), in a detachable window under the app's UI.
            var aboutWindowPrefab = Engine.CreatePrefab("AboutWindow");
            DetachableWindow(aboutWindowPrefab);
            var aboutWindow = aboutWindowPrefab.AddComponent<AboutWindow>();
            var versionText = Child("Version", aboutWindowPrefab);
            SerializedData.Set(aboutWindow, "_versionInfo", versionText.AddComponent<TextMeshProUGUI>());
            var licenceText = Child("Licence", aboutWindowPrefab);
            licenceText.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
            SerializedData.Set(aboutWindow, "_licenseInfo", licenceText.AddComponent<TextMeshProUGUI>());
            SerializedData.Set(aboutWindow, "_fullVersionString", new UnityEngine.Localization.LocalizedString("About", "Full Version"));
            SerializedData.Set(aboutWindow, "_demoVersionString", new UnityEngine.Localization.LocalizedString("About", "Demo Version"));
            var aboutProfile = ScriptableObject.CreateInstance<AboutMenuGUIProfile>();
            aboutProfile.AboutWindowPrefab = aboutWindow;
            var aboutContainer = new AboutMenuGUIContainer { _GUIController = new Microsoft.MixedReality.Toolkit.Utilities.SystemType(typeof(AboutMenuController)) };
            SerializedData.Set(aboutContainer, "_GUIProfile", aboutProfile);
            aboutContainer.GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters();
            var about = Child("AboutMenuManager", tools).AddComponent<AboutMenuManager>();
            SerializedData.Set(about, "_GUIContainers", new List<AboutMenuGUIContainer> { aboutContainer });
            SerializedData.Set(about, "_licenseManager", sceneComponent(typeof(LicensingService)));
            // The hand menu routes to the tools' windows above and to the installers' mediators.
            Func<Type, Component> scene = type => tools.GetComponentInChildren(type, true) ?? sceneComponent(type);
            HandMenuScene.Build(scene);
            SettingsWindowScene.Build(scene);
            WelcomePanelScene.Build(scene);
            LicenceWindowScene.Build(scene);
            QuickAccessScene.Build(scene);
            // The app world's realignment: the set-app-world questions (with "everything stays in place" for a host).
            var realignment = scene(typeof(CalriNia.ARES.Systems.AppWorldManager.RealignmentMediator));
            SerializedData.Set(realignment, "_setAppWorldCancelConfirmationContainer", Notification<CalriNia.ARES.Systems.Notifications.ARESCancelConfirmationNotificationContainer>(3));
            SerializedData.Set(realignment, "_setAppWorldConfirmationContainer", Notification<CalriNia.ARES.Systems.Notifications.ARESConfirmationNotificationContainer>(2));
            // The pointer to the app world's indicator while it is being placed (hidden otherwise).
            var pointer = Child("AppWorldDirectionalIndicator", tools);
            pointer.SetActive(false);
            SerializedData.Set(scene(typeof(CalriNia.ARES.Systems.AppWorldManager.AppWorldManager)), "_directionalIndicator",
                pointer.AddComponent<Microsoft.MixedReality.Toolkit.Utilities.Solvers.DirectionalIndicator>());

            // The render pipeline's two URP assets (standard and Pro), whose depth texture the collision visuals switch.
            var pipeline = sceneComponent(typeof(CalriNia.ARES.RenderPipelineRuntimeController));
            SerializedData.Set(pipeline, "_universalRenderPipelineAsset", ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>());
            SerializedData.Set(pipeline, "_universalRenderPipelineAssetPro", ScriptableObject.CreateInstance<UniversalRenderPipelineAsset>());

            // The version check's manifest URL (the player's setting; the app's own constant when none is given).
            if (options.VersionUrl != null)
                SerializedData.Set(sceneComponent(typeof(CalriNia.ARES.Systems.VersionChecker.VersionCheckerMediator)), "_versionUrl", options.VersionUrl);
        }
    }
}
