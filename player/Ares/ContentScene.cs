using System;
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.MultiUser;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The inspector values of the ARES scene's environment and collaboration objects (035): the skybox mediator's surroundings
    /// (three built-in materials, then the material that takes a user's image) with the floor under them and its colour palette,
    /// and the controller sharing mediator with its device configuration (the controller prefab each user's shared controllers
    /// are made from). Built before the installers, so the scene wakes these objects among the objects without a GUI.
    /// </summary>
    public static class ContentScene
    {
        /// <summary>The floor's colour palette (the VR settings page's colour buttons offer the same).</summary>
        internal static readonly Color[] FloorColors = { new Color(0.3f, 0.3f, 0.3f), new Color(0.1f, 0.2f, 0.5f), new Color(0.2f, 0.45f, 0.2f) };

        /// <param name="sceneComponent">The scene's object holding a component of the type (made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var skybox = (SkyboxMediator)sceneComponent(typeof(SkyboxMediator));
            var materials = new List<Material>();
            foreach (var name in new[] { "1", "2", "3", "Custom" })
                materials.Add(new Material(Shader.Find(name == "Custom" ? "Skybox/Panoramic" : "Skybox/6 Sided")) { name = "Skybox " + name });
            SerializedData.Set(skybox, "_skyboxMaterials", materials.ToArray());
            // The floor is hidden in the scene: the skybox mediator shows it under an OpenXR device's surrounding, once the settings are read.
            var groundObject = SceneTools.Child("SkyboxGround", skybox.gameObject);
            groundObject.SetActive(false);
            var ground = groundObject.AddComponent<SkyboxGround>();
            ground.gameObject.AddComponent<MeshFilter>();
            ground.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Shader Graphs/SkyboxGround")) { name = "SkyboxGround" };
            // The VR settings' floor colour row (setting SkyboxGroundUiSelectedColor is an index into it).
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
            PlaySpaceScene.Build(sceneComponent);
            MeasurementScene.Build(sceneComponent);
        }
    }
}
