using System;
using System.Collections.Generic;
using System.Reflection;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.Notifications;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The session window (the hand menu's meeting entry) as its art holds it: SessionWindowHandler's GUI container whose window
    /// prefab is a detachable menu first (the hand menu takes the window's first GUI element) with the multi-panel session window
    /// beside it (body, headers and undo/redo buttons blank), and its four tabs' panels (each with its own GUI container).
    /// </summary>
    public static class SessionWindowScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var container = (SessionWindowHandlerGUIContainer)GuiScene.Container(typeof(SessionWindowHandlerGUIContainer), nameof(SessionWindowHandler));
            var prefab = Engine.CreatePrefab("SessionHandlerWindow");
            SceneTools.DetachableWindow(prefab);
            var window = prefab.AddComponent<SessionWindowPanel>();
            GuiScene.Fill(window, prefab, 1);
            // The header's tab prefab: its button, label and highlight.
            var header = prefab.GetComponentInChildren<FlatHeader>(true);
            header.HeaderProfile = ScriptableObject.CreateInstance<ARESHeaderProfile>();
            header.HeaderProfile.HeaderTabPrefab = InteractionWindowTabs.TabPrefab("SessionHeaderTab");
            container.PassParametersToParentClassContainer();
            SerializedData.Set(container.GUIProfile, "_GUIPrefab", window);
            var handler = sceneComponent(typeof(SessionWindowHandler));
            SerializedData.Set(handler, "_guiContainers", new List<SessionWindowHandlerGUIContainer> { container });

            // Its tabs (header tab and panel): local and cloud sessions, the session's users, the session settings.
            var tabs = new List<SessionPanelHandlerContainer>();
            foreach (var (mode, panel, controller, element, row) in new[]
                     {
                         (SessionConnectionType.Local, typeof(LocalSessionPanelMediator), typeof(LocalSessionPanelController), typeof(LocalSessionPanel), typeof(SessionListItem)),
                         (SessionConnectionType.Cloud, typeof(CloudSessionPanelMediator), typeof(CloudSessionPanelController), typeof(CloudSessionPanel), typeof(SessionListItem)),
                         (SessionConnectionType.SessionPlayer, typeof(UserPanelMediator), typeof(UserPanelController), typeof(SessionUserPanel), typeof(UserListItem)),
                         (SessionConnectionType.SessionSettings, typeof(SessionSettingsPanelMediator), typeof(SessionSettingsPanelController), typeof(SessionSettingsPanel), null),
                     })
            {
                var mediator = sceneComponent(panel);
                Notifications(mediator);
                var panelPrefab = Engine.CreatePrefab(element.Name);
                var panelElement = panelPrefab.AddComponent(element);
                GuiScene.Fill(panelElement, panelPrefab, 1);
                if (panelElement is SessionUserPanel)
                {
                    // The users tab's auto-accept toggle and the local session's address drop-down, each in its container (the
                    // drop-down listens to the hand controllers' input: the panel is injected when instantiated).
                    SceneTools.Button("Toggle", (GameObject)SerializedData.Get(panelElement, "_autoAcceptJoinRequestToggleContainer"));
                    SceneTools.Child("DropDown", (GameObject)SerializedData.Get(panelElement, "_ipDropDownContainer")).AddComponent<CalriNia.ARES.GlobalGUI.DropDowns.CanvasRegularDropDown>();
                    GuiPrefabs.DropDowns(panelPrefab);
                    panelPrefab.AddComponent<Zenject.ZenAutoInjecter>();
                    // The host's and the client's header rows: their leave, mute and unmute buttons in containers of their own.
                    foreach (var userRow in panelPrefab.GetComponentsInChildren<UserListHeaderGUIElement>(true))
                        foreach (var buttonContainer in new[] { "_leaveSession", "_muteUser", "_unmuteUser" })
                            SceneTools.Button("Button", (GameObject)SerializedData.Get(userRow, buttonContainer));
                }
                GuiPrefabs.Interactables(panelPrefab);
                // The sessions found (or the session's users), a row each.
                if (row != null) GuiPrefabs.ListRows(panelPrefab, typeof(CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList), row);
                GuiContainer(mediator, controller, panelElement);
                GuiScene.Fill(mediator, mediator.gameObject, 0);
                // The session panels' connection-state icons and names (an asset with its list, empty here).
                for (var type = panel; type != typeof(MonoBehaviour); type = type.BaseType)
                    if (type.GetField("_connectionStateAssets", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(mediator) is ScriptableObject states)
                        GuiScene.Fill(states, null, 0);
                var tab = new SessionPanelHandlerContainer();
                SerializedData.Set(tab, "_mode", mode);
                SerializedData.Set(tab, "_panelMediator", mediator);
                SerializedData.Set(tab, "_headerTabContent", new CalriNia.ARES.GlobalGUI.HeaderTabs.HeaderTabContent());
                tabs.Add(tab);
            }
            SerializedData.Set(sceneComponent(typeof(UserPanelMediator)), "_settingsIOMediator", sceneComponent(typeof(CalriNia.Services.ApplicationSettingsProvider.SettingsIOMediator)));
            SerializedData.Set(handler, "_panelContainers", tabs);
        }

        /// <summary>The panel's GUI container (every platform) naming its own controller class, with the panel prefab.</summary>
        static void GuiContainer(Component mediator, Type controller, Component panel)
        {
            const BindingFlags fields = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            for (var type = mediator.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(fields | BindingFlags.DeclaredOnly))
                {
                    var element = field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? field.FieldType.GetGenericArguments()[0] : null;
                    if (element == null || !typeof(CalriNia.VeldeLin.Core.GUI.BaseCalnoDexGUIContainer).IsAssignableFrom(element)) continue;
                    var container = GuiScene.Container(element, mediator.GetType().Name);
                    for (var containerType = element; containerType != null; containerType = containerType.BaseType)
                        foreach (var controllerField in containerType.GetFields(fields | BindingFlags.DeclaredOnly))
                            if (controllerField.FieldType == typeof(SystemType) && controllerField.GetCustomAttribute<ImplementsAttribute>() != null)
                                controllerField.SetValue(container, new SystemType(controller));
                    container.PassParametersToParentClassContainer();
                    SerializedData.Set(container.GUIProfile, "_panel", panel);
                    var list = (System.Collections.IList)Activator.CreateInstance(field.FieldType);
                    list.Add(container);
                    field.SetValue(mediator, list);
                }
        }

        /// <summary>The panel's notification assets, each with the buttons of its kind.</summary>
        static void Notifications(Component mediator)
        {
            for (var type = mediator.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (!typeof(BaseARESNotificationContainer).IsAssignableFrom(field.FieldType)) continue;
                    var notification = (BaseARESNotificationContainer)ScriptableObject.CreateInstance(field.FieldType);
                    notification.ButtonContainer = new ARESNotificationButtonContainer[notification.ButtonCount];
                    for (int i = 0; i < notification.ButtonCount; i++) notification.ButtonContainer[i] = new ARESNotificationButtonContainer();
                    field.SetValue(mediator, notification);
                }
        }
    }
}
