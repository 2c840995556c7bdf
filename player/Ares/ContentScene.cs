using System;
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.MultiUser;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The inspector values of the ARES scene's environment and collaboration objects (035): the skybox mediator's surroundings
    /// (three built-in materials, then the material that takes a user's image) with the floor under them and its colour palette,
    /// the VR settings category they read, and the controller sharing mediator with its device configuration (the controller
    /// prefab each user's shared controllers are made from). Built before the installers, so the installers' fields name these
    /// objects and the scene wakes them among the objects without a GUI.
    /// </summary>
    public static class ContentScene
    {
        /// <summary>The floor colours of the VR settings' colour row (setting SkyboxGroundUiSelectedColor is an index into it).</summary>
        public static readonly Color[] FloorColors = { new Color(0.3f, 0.3f, 0.3f), new Color(0.1f, 0.2f, 0.5f), new Color(0.2f, 0.45f, 0.2f) };

        /// <param name="sceneComponent">The scene's object holding a component of the type (made once).</param>
        public static void Build(AresStartOptions options, Func<Type, Component> sceneComponent)
        {
            // The VR settings category (surrounding and floor colour), unless the start names its own.
            if (!options.SettingsCategories.Exists(c => c.name == SettingCategory.VirtualReality.Id))
                options.SettingsCategories.Add(AresConfigurations.SettingsCategory(SettingCategory.VirtualReality.Id,
                    (SettingCategory.VirtualReality.SKYBOX_KEY, SettingsValueTypes.Int, 0), (SettingCategory.VirtualReality.SKYBOX_GROUND_UI_SELECTED_COLOR, SettingsValueTypes.Int, 0)));

            var skybox = (SkyboxMediator)sceneComponent(typeof(SkyboxMediator));
            var materials = new List<Material>();
            foreach (var name in new[] { "Studio", "Hall", "Sky", "Custom" })
                materials.Add(new Material(Shader.Find(name == "Custom" ? "Skybox/Panoramic" : "Skybox/6 Sided")) { name = "Skybox " + name });
            SerializedData.Set(skybox, "_skyboxMaterials", materials.ToArray());
            var ground = (SkyboxGround)sceneComponent(typeof(SkyboxGround));
            ground.gameObject.AddComponent<MeshFilter>();
            ground.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Shader Graphs/SkyboxGround")) { name = "SkyboxGround" };
            var colorRow = new GameObject("FloorColorSelector");
            colorRow.transform.SetParent(ground.transform, false);
            var floorColors = colorRow.AddComponent<FloorColorSelectorHandler>();
            SerializedData.Set(floorColors, "_colors", new List<Color>(FloorColors));
            SerializedData.Set(ground, "_colorSelectorHandler", floorColors);
            SerializedData.Set(skybox, "_skyboxGround", ground);

            // Controller sharing: every device shares its two controllers through the default controller rig.
            var controllerPrefab = Engine.CreatePrefab("SharedControllers");
            var rig = controllerPrefab.AddComponent<DefaultControllerSync>();
            foreach (var side in new[] { "Right", "Left" })
            {
                var controller = new GameObject(side + "Controller");
                controller.transform.SetParent(controllerPrefab.transform, false);
                var visualizer = new GameObject(side + "ControllerVisualizer");
                visualizer.transform.SetParent(controller.transform, false);
                SerializedData.Set(rig, "_" + side.ToLowerInvariant() + "Controller", controller.transform);
                SerializedData.Set(rig, "_" + side.ToLowerInvariant() + "Visualizer", visualizer);
            }
            var defaultSetup = SerializedData.Set(new ControllerSharingDeviceInformation(), "_controllerSync", rig);
            var devices = ScriptableObject.CreateInstance<ControllerSharingDeviceConfiguration>();
            devices.name = "ControllerSharingDeviceConfiguration";
            SerializedData.Set(devices, "_defaultControllerSetup", defaultSetup);
            SerializedData.Set(sceneComponent(typeof(ControllerSharingMediator)), "_deviceConfiguration", devices);
        }
    }
}
