using System;
using CalriNia.ARES.Systems.MultiUser;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The inspector values of the ARES scene's collaboration objects (035): the controller sharing mediator with its device
    /// configuration (the controller prefab each user's shared controllers are made from). Built before the installers, so the
    /// scene wakes these objects among the objects without a GUI.
    /// </summary>
    public static class ContentScene
    {
        /// <param name="sceneComponent">The scene's object holding a component of the type (made once).</param>
        public static void Build(Func<Type, Component> sceneComponent)
        {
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
