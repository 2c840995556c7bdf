using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.HandMenuSettings;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.UserManagement;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The palm-up hand menu bar as the scene holds it: HandMenubarMediator's GUI container (the bar prefab with its left- and
    /// right-hand panels and a button per menu, and the anchor prefab the opened menus hang from), the menu items it routes to
    /// the scene's GUI mediators, the manipulation panel it listens to and the disconnect notification.
    /// </summary>
    public static class HandMenuScene
    {
        /// <summary>The menus the bar's buttons open, by the GUI mediator that shows each.</summary>
        static readonly (MainMenuItemId id, Type mediator)[] Menus =
        {
            (MainMenuItemId.MeetingsMenu, typeof(SessionWindowHandler)), (MainMenuItemId.HierarchyMenu, typeof(SpaceManagerMediator)),
            (MainMenuItemId.OptionsMenu, typeof(SettingsManager)), (MainMenuItemId.HandMenu, typeof(HandMenuSettingsGUIMediator)),
            (MainMenuItemId.LicenseMenu, typeof(LicenseMenuManager)), (MainMenuItemId.UserMenu, typeof(UserManagementGUIMediator)),
            (MainMenuItemId.AboutMenu, typeof(AboutMenuManager)), (MainMenuItemId.RendererMenu, typeof(CalriNia.ARES.Systems.ObjectInteraction.ObjectInteractionMediator)),
            (MainMenuItemId.Tools, typeof(CalriNia.ARES.Systems.ContentCreation.ContentCreationPanelWindowHandler)),
        };

        /// <param name="sceneComponent">The scene's object of a type (the one already in the scene, else made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var handMenu = (HandMenubarMediator)sceneComponent(typeof(HandMenubarMediator));

            var bar = Engine.CreatePrefab("HandMenubar");
            bar.AddComponent<Animator>();
            var element = bar.AddComponent<HandMenubarGUIElement>();
            SerializedData.Set(element, "_handMenubarAnimator", bar.GetComponent<Animator>());
            foreach (var panel in new[] { "_leftHandPanel", "_rightHandPanel" })
                SerializedData.Set(element, panel, SceneTools.Child(panel.Trim('_'), bar));
            // Every button of the bar (menu buttons of both hands, the bar's toggle, the page switches): an MRTK interactable.
            var disconnect = new List<CalriNiaAction>();
            foreach (var field in typeof(HandMenubarGUIElement).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(CalriNiaAction)) field.SetValue(element, SceneTools.Button(field.Name.Trim('_'), bar));
            }
            foreach (var side in new[] { "Left", "Right" }) disconnect.Add(SceneTools.Button("disconnect_" + side, bar));
            SerializedData.Set(element, "_disconnectButtons", disconnect);

            var anchor = Engine.CreatePrefab("HandMenuAnchor");
            SceneTools.Child("Anchor", anchor).AddComponent<MenuAnchor>();
            var profile = ScriptableObject.CreateInstance<HandMenubarGUIProfile>();
            profile.HandMenuPrefab = bar;
            profile.MenuAnchor = anchor;
            var container = new ARESHandMenuGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
            SerializedData.Set(container, "_GUIController", new SystemType(typeof(HandMenubarGUIController)));
            SerializedData.Set(container, "_GUIProfile", profile);
            SerializedData.Set(handMenu, "_GUIContainers", new List<ARESHandMenuGUIContainer> { container });

            var invocations = new List<ARESMainMenuInvocationContainer>();
            foreach (var (id, mediator) in Menus)
                invocations.Add(new ARESMainMenuInvocationContainer { MenuItemID = id, GUIMediator = (MonoBehaviour)sceneComponent(mediator) });
            SerializedData.Set(handMenu, "_invocationContainers", invocations);
            SerializedData.Set(handMenu, "_manipulationPanelMediator", sceneComponent(typeof(ManipulationPanelMediator)));
            // The disconnect question's asset: its two buttons (confirm, decline).
            handMenu.DisconnectButtonNotification = SceneTools.Notification<ARESConfirmationNotificationContainer>(2);
        }
    }
}
