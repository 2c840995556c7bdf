using System;
using System.Collections.Generic;
using System.Reflection;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The quick-access hand menu as the scene holds it: QuickAccessMenuMediator's GUI container with the menu prefab (a
    /// button per tool - general, manipulation, selection and view-distance rows - and the rows' panels; injected when made). The
    /// mode toggles (manipulation and selection modes, view distance) show their state by 035's ARESColorSwitchableButton.
    /// </summary>
    public static class QuickAccessScene
    {
        static readonly string[] Toggles =
        {
            "_grabButton", "_boundingBoxButton", "_moveButton", "_rotateButton", "_scaleButton", "_tapToPlaceButton", "_replaceButton",
            "_replaceRootButton", "_addButton", "_removeButton", "_invertButton", "_intersectButton", "_enableDisableViewDistanceButtons",
        };

        /// <param name="sceneComponent">The scene's object of a type (the one already in the scene, else made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var prefab = Engine.CreatePrefab("QuickAccessMenu");
            // The controller instantiates the menu outside the container: the prefab's auto-injecter injects it from the scene's.
            prefab.AddComponent<Zenject.ZenAutoInjecter>();
            var menu = prefab.AddComponent<QuickAccessMenu>();
            var basePanel = SceneTools.Child("quickAccessBasePanel", prefab);
            SerializedData.Set(menu, "_quickAccessBasePanel", basePanel);
            foreach (var field in typeof(QuickAccessMenu).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (field.FieldType == typeof(CalriNiaAction))
                {
                    var button = SceneTools.Button(field.Name.Trim('_'), basePanel);
                    field.SetValue(menu, button);
                    if (Array.IndexOf(Toggles, field.Name) >= 0) Switchable(button.gameObject);
                }
                else if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("ModePanel")) field.SetValue(menu, SceneTools.Child(field.Name.Trim('_'), basePanel));
            }

            var profile = ScriptableObject.CreateInstance<ARESQuickAccessMenuGUIProfile>();
            profile.QuickAccessMenuPrefab = prefab;
            var container = new ARESQuickAccessMenuGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
            SerializedData.Set(container, "_GUIController", new SystemType(typeof(QuickAccessMenuController)));
            SerializedData.Set(container, "_GUIProfile", profile);
            SerializedData.Set(sceneComponent(typeof(QuickAccessMenuMediator)), "_GUIContainers", new List<ARESQuickAccessMenuGUIContainer> { container });
        }

        /// <summary>A toggle's on and off looks (one shown at a time; off at first).</summary>
        static void Switchable(GameObject button)
        {
            var switchable = button.AddComponent<CalriNia.ARES.GlobalGUI.ARESColorSwitchableButton>();
            var on = SceneTools.Child("StateOn", button);
            on.SetActive(false);
            SerializedData.Set(switchable, "_stateOn", on);
            SerializedData.Set(switchable, "_stateOff", SceneTools.Child("StateOff", button));
        }
    }
}
