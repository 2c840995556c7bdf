using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.InputManager.Handlers;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Maps.Utility;
using Unity.Netcode;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The map locatables' part of the app (its prefabs are not in the repo): AbsorberMain's factory, registry and
    /// positioning service with the factory's network bridge and the device manager, the marker skeleton prefab a blueprint builds on, and the
    /// model skeleton resource the model pool hands out.
    /// </summary>
    public static class AbsorberLocatables
    {
        public static void Populate()
        {
            AbsorberScenes.SceneObject("MapLocatableFactoryNetworkBridge", typeof(NetworkObject), typeof(MapLocatableFactoryNetworkBridge));
            // The session's locatable groups (their blueprint is set with the desktop UI's parts, AbsorberUIClientMain).
            AbsorberScenes.SceneObject("LocatableGroupingManager", typeof(NetworkObject), typeof(LocatableGroupingManager));
            AbsorberScenes.SceneObject("MapLocatables", typeof(MapLocatableFactory), typeof(MapLocatableManager), typeof(LocationMapService), typeof(DeviceManager));
        }

        /// <summary>A local (not networked) locatable: the authority target the positioning service moves, the chaser
        /// that follows it with the render container, and the locatable's event and pointer handlers.</summary>
        public static GameObject CreateMarkerSkeleton() => CreateSkeleton<UniversalMapLocatable>("MarkerSkeleton");

        /// <summary>A locatable's skeleton prefab with the locatable of type T.</summary>
        internal static GameObject CreateSkeleton<T>(string name) where T : UniversalMapLocatable
        {
            var root = Engine.CreatePrefab(name);
            var events = root.AddComponent<AbsorberEventHandler>();
            var target = AbsorberScenes.Child(root, "ChaserTarget");
            var chaser = AbsorberScenes.Child(root, "ChaserContainer");
            var controller = chaser.AddComponent<ChaserController>();
            controller.mapDamp = chaser.AddComponent<MapLocatableSmoothDampen>();
            controller.mapDamp.moveTarget = target.transform;
            controller.mapMatch = chaser.AddComponent<MatchPosition>();
            AbsorberScenes.Set(controller.mapMatch, "target", target.transform);
            controller.worldDamp = chaser.AddComponent<MapLocatableSmoothDampen>();
            controller.worldDamp.moveTarget = target.transform;
            var render = AbsorberScenes.Child(chaser, "RenderContainer");
            AbsorberScenes.RenderLayer(render);

            var locatable = root.AddComponent<T>();
            var pointer = root.AddComponent<MapLocatablePointerHandler>();
            AbsorberScenes.Set(pointer, "owner", locatable);
            AbsorberScenes.Set(locatable, "uiContainer", AbsorberScenes.Child(chaser, "UIContainer"));
            AbsorberScenes.Set(locatable, "renderContainer", render);
            AbsorberScenes.Set(locatable, "chaserContainer", chaser);
            AbsorberScenes.Set(locatable, "chaserTarget", target);
            AbsorberScenes.Set(locatable, "componentContainer", AbsorberScenes.Child(root, "ComponentContainer"));
            AbsorberScenes.Set(locatable, "eventHandler", events);
            AbsorberScenes.Set(locatable, "pointerHandler", pointer);
            return root;
        }

        /// <summary>The "AbsorberModelSkeleton" resource: a model with its bounds and the anchors a model's data places.</summary>
        public static GameObject CreateModelSkeleton()
        {
            var model = Engine.CreatePrefab("AbsorberModelSkeleton");
            var bounds = model.AddComponent<BoxCollider>();
            var absorberModel = model.AddComponent<AbsorberModel>();
            AbsorberScenes.Set(absorberModel, "<BoxCollider>k__BackingField", bounds);
            foreach (var anchor in new[] { "TopAnchorPoint", "BottomAnchorPoint", "ForwardAnchorPoint" })
                AbsorberScenes.Set(absorberModel, $"<{anchor}>k__BackingField", AbsorberScenes.Child(model, anchor).transform);
            return model;
        }
    }
}
