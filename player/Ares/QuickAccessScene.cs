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
    /// button per tool - general, manipulation, selection and view-distance rows - and the rows' panels; injected when made).
    /// </summary>
    public static class QuickAccessScene
    {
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
                if (field.FieldType == typeof(CalriNiaAction)) field.SetValue(menu, SceneTools.Button(field.Name.Trim('_'), basePanel));
                else if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("ModePanel")) field.SetValue(menu, SceneTools.Child(field.Name.Trim('_'), basePanel));
            }

            var profile = ScriptableObject.CreateInstance<ARESQuickAccessMenuGUIProfile>();
            profile.QuickAccessMenuPrefab = prefab;
            var container = new ARESQuickAccessMenuGUIContainer { GUIDeviceParameters = new CalriNia.VeldeLin.Utilities.PlatformUtils.GUIPlatformParameters() };
            SerializedData.Set(container, "_GUIController", new SystemType(typeof(QuickAccessMenuController)));
            SerializedData.Set(container, "_GUIProfile", profile);
            SerializedData.Set(sceneComponent(typeof(QuickAccessMenuMediator)), "_GUIContainers", new List<ARESQuickAccessMenuGUIContainer> { container });
        }
    }
}
