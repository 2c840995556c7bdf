using _Absorber.App.Components.Absorber.Model.Components.FieldOfView;
using _Absorber.AppUI.ContextOption;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.MapLocatables.LocatableCamera;
using System;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The networked locatables the desktop UI creates (their prefabs are not in the repo): the camera marker, whose
    /// blueprint carries the field-of-view camera component with its frustum visualizer prefab, and the locatable group the
    /// grouping manager builds; each on a networked skeleton (AbsorberDevices').
    /// </summary>
    public static class AbsorberNetworkedLocatables
    {
        /// <summary>The camera marker: edited in the camera menu, grouped with other selected locatables.</summary>
        public static MapLocatableFactoryBlueprint CameraMarker(Guid address)
        {
            var blueprint = AbsorberDevices.Blueprint<MapLocatableFactoryBlueprint>("Camera", address,
                AbsorberDevices.CreateNetworkedSkeleton<UniversalMapLocatable>("CameraSkeleton"));
            var visualizer = Engine.CreatePrefab("CameraVisualizer");
            var container = AbsorberScenes.Child(visualizer, "CameraContainer");
            var camera = visualizer.AddComponent<LocatableCameraVisualizer>();
            AbsorberScenes.Set(camera, "referenceCamera", AbsorberScenes.Child(container, "ReferenceCamera").AddComponent<Camera>());
            AbsorberScenes.Set(camera, "cameraContainer", container.transform);
            AbsorberScenes.Set(camera, "fovDataProvider", visualizer.AddComponent<FoVCamDataProvider>());
            AbsorberScenes.Set(camera, "renderLayerElement", AbsorberScenes.RenderLayer(visualizer));
            var component = ScriptableObject.CreateInstance<FieldOfViewCameraComponent>();
            AbsorberScenes.Set(component, "cameraPrefab", camera);
            blueprint.components.Add(component);
            AbsorberScenes.Set(blueprint, "_mapLocatableContextOptions", AbsorberContent.Options(new EditMapLocatableContextOption(),
                new GroupMapLocatablesContextOption(), new DeleteMapLocatableContextOption()));
            return blueprint;
        }

        /// <summary>The locatable group: its grouping bridge keeps the members; edited in the group menu, ungrouped or deleted.</summary>
        public static MapLocatableFactoryBlueprint LocatableGroup(Guid address)
        {
            var skeleton = AbsorberDevices.CreateNetworkedSkeleton<LocatableGrouping>("GroupSkeleton");
            var bridge = skeleton.AddComponent<LocatableGroupingNetworkBridge>();
            AbsorberScenes.Set(bridge, "owner", skeleton.GetComponent<LocatableGrouping>());
            AbsorberScenes.Set(skeleton.GetComponent<LocatableGrouping>(), "groupingBridge", bridge);
            var blueprint = AbsorberDevices.Blueprint<MapLocatableFactoryBlueprint>("Group", address, skeleton);
            AbsorberScenes.Set(blueprint, "_mapLocatableContextOptions", AbsorberContent.Options(new EditMapLocatableContextOption(),
                new DegroupGroupingContextOption(), new DestroyGroupingContextOption()));
            return blueprint;
        }
    }
}
