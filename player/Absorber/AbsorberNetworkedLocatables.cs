using _Absorber.App.Components.Absorber.Model.Components.FieldOfView;
using _Absorber.AppUI.ContextOption;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using _Absorber.Infrastructure.MapLocatables.LocatableCamera;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The networked locatables the desktop UI creates (their prefabs are not in the repo): the camera marker, whose
    /// blueprint carries the field-of-view camera component with its frustum visualizer prefab, and the locatable group the
    /// grouping manager builds; each on a networked skeleton (network bridge, position sync, ownership).
    /// </summary>
    public static class AbsorberNetworkedLocatables
    {
        /// <summary>A networked locatable's skeleton: the locatable of type T with its network bridge, position sync and ownership.</summary>
        static GameObject CreateNetworkedSkeleton<T>(string name) where T : UniversalMapLocatable
        {
            var root = AbsorberLocatables.CreateSkeleton<T>(name);
            root.AddComponent<NetworkObject>();
            root.AddComponent<NetworkObjectOwnershipManager>();
            var sync = root.AddComponent<LocationMapServiceSync>();
            var bridge = root.AddComponent<UniversalNetworkedMapLocatableBridge>();
            AbsorberScenes.Set(bridge, "owner", root.GetComponent<T>());
            AbsorberScenes.Set(bridge, "mapSync", sync);
            AbsorberScenes.Set(root.GetComponent<T>(), "networkBridge", bridge);
            return root;
        }

        /// <summary>The camera marker: edited in the camera menu, grouped with other selected locatables.</summary>
        public static void SetUpCamera(MapLocatableFactoryBlueprint blueprint)
        {
            blueprint.skeletonPrefab = CreateNetworkedSkeleton<UniversalMapLocatable>("CameraSkeleton");
            var visualizer = Engine.CreatePrefab("CameraVisualizer");
            var container = AbsorberScenes.Child(visualizer, "CameraContainer");
            var camera = visualizer.AddComponent<LocatableCameraVisualizer>();
            AbsorberScenes.Set(camera, "referenceCamera", AbsorberScenes.Child(container, "ReferenceCamera").AddComponent<Camera>());
            AbsorberScenes.Set(camera, "cameraContainer", container.transform);
            AbsorberScenes.Set(camera, "fovDataProvider", visualizer.AddComponent<FoVCamDataProvider>());
            AbsorberScenes.Set(camera, "renderLayerElement", visualizer.AddComponent<RenderLayerElement>());
            var component = ScriptableObject.CreateInstance<FieldOfViewCameraComponent>();
            AbsorberScenes.Set(component, "cameraPrefab", camera);
            blueprint.components.Add(component);
            AbsorberScenes.Set(blueprint, "_mapLocatableContextOptions", AbsorberContent.Options(new EditMapLocatableContextOption(),
                new GroupMapLocatablesContextOption(), new DeleteMapLocatableContextOption()));
        }

        /// <summary>The locatable group: its grouping bridge keeps the members; edited in the group menu, ungrouped or deleted.</summary>
        public static void SetUpGroup(MapLocatableFactoryBlueprint blueprint)
        {
            var skeleton = CreateNetworkedSkeleton<LocatableGrouping>("GroupSkeleton");
            var bridge = skeleton.AddComponent<LocatableGroupingNetworkBridge>();
            AbsorberScenes.Set(bridge, "owner", skeleton.GetComponent<LocatableGrouping>());
            AbsorberScenes.Set(skeleton.GetComponent<LocatableGrouping>(), "groupingBridge", bridge);
            blueprint.skeletonPrefab = skeleton;
            AbsorberScenes.Set(blueprint, "_mapLocatableContextOptions", AbsorberContent.Options(new EditMapLocatableContextOption(),
                new DegroupGroupingContextOption(), new DestroyGroupingContextOption()));
        }
    }
}
