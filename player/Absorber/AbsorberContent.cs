using System;
using _Absorber.Infrastructure.AbsorberApp;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.SaveMapper;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.Groups;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Pools;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.AppUI.ContextOption;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Core.Config;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Absorber.Player
{
    /// <summary>
    /// The app's Addressables content (bundles the catalog on the file server lists; their assets are not in the repo):
    /// the toolbox bundle with its group identifier, a marker entry, the marker's blueprint and its model's visual, addressed by their GUIDs
    /// as ContentManager, ToolBoxEntryProvider and BlueprintsProvider look them up; and the resources the toolbox and the
    /// model pool load (LegacyMapper, AbsorberModelPool and its AbsorberModelSkeleton), the input actions asset, and the
    /// blueprints of the camera marker and the locatable group (AbsorberNetworkedLocatables).
    /// </summary>
    public static class AbsorberContent
    {
        /// <summary>A context-option group asset with its options.</summary>
        internal static ContextOptionGroup Options(params IContextMenuOption[] options)
        {
            var group = ScriptableObject.CreateInstance<ContextOptionGroup>();
            group.Options.AddRange(options);
            return group;
        }

        public const string ToolboxBundle = "toolbox_markers";
        public static readonly Guid MarkerEntry = new("5d0f7a52-3b8e-4a61-9c2e-0a1f6b7c8d90");
        public static readonly Guid MarkerBlueprint = new("9e4c2b17-6f3a-4d58-8b0e-1c2d3e4f5a6b");
        public static readonly Guid MarkerVisual = new("2b7e9c41-8d3f-4a06-b5e1-7c9d0a2f4e63");
        public static readonly Guid CameraBlueprint = new("6a1f3c8e-4b2d-4e7a-9c05-d8e2f1a3b7c4");
        public static readonly Guid GroupBlueprint = new("c3e8a1d4-7f26-4b90-8a5e-2d4c6b8f0e17");

        static MapLocatableFactoryBlueprint _camera, _group;

        /// <summary>The map menu's "create camera" with the camera marker's blueprint.</summary>
        internal static CreateCameraContextOption CameraOption()
        {
            var option = new CreateCameraContextOption();
            AbsorberScenes.Set(option, "cameraBlueprint", _camera);
            return option;
        }

        /// <summary>The locatable group's blueprint (LocatableGroupingManager's).</summary>
        internal static MapLocatableFactoryBlueprint Group => _group;

        /// <summary>A blueprint of the content, found by its address.</summary>
        static MapLocatableFactoryBlueprint Add(MapLocatableFactoryBlueprint blueprint)
        {
            Addressables.RegisterAsset($"Markers/{blueprint.name}Blueprint", blueprint, blueprint.BlueprintAddress.ToString("N"), "Blueprint");
            Addressables.AddToBundle(ToolboxBundle, $"Markers/{blueprint.name}Blueprint");
            return blueprint;
        }

        public static void Register()
        {
            Resources.Register("LegacyMapper", ScriptableObject.CreateInstance<LegacyBlueprintSaveMapper>());
            Resources.Register("AbsorberModelSkeleton", AbsorberLocatables.CreateModelSkeleton());
            Resources.Register("AbsorberModelPool", ScriptableObject.CreateInstance<AbsorberModelPool>());
            // The input actions asset, with the map view's canvas-to-texture data (no rects until the map view reports them).
            var actionMaps = ScriptableObject.CreateInstance<ActionMapContainer>();
            AbsorberScenes.Set(actionMaps, "raycastData", AbsorberMapView.RaycastData = ScriptableObject.CreateInstance<CanvasToTextureRaycasterData>());
            Resources.Register("ActionMapContainer", actionMaps);

            var group = ScriptableObject.CreateInstance<AssetGroupIdentifierSO>();
            group.name = "Markers";
            AbsorberScenes.Set(group, "groupEnglishName", "Markers");
            AbsorberScenes.Set(group, "priority", 1);

            var blueprint = ScriptableObject.CreateInstance<MapLocatableFactoryBlueprint>();
            blueprint.name = "Marker";
            AbsorberScenes.Set(blueprint, "_blueprintAddress", MarkerBlueprint);
            AbsorberScenes.Set(blueprint, "blueprintEnglishName", "Marker");
            blueprint.skeletonPrefab = AbsorberLocatables.CreateMarkerSkeleton();
            blueprint.components = new();
            // The marker's model: its visual (a level-of-detail group) is an addressable the model pool's model loads.
            var model = ScriptableObject.CreateInstance<AbsorberModelDataSO>();
            AbsorberScenes.Set(model, "visualReference", new AssetReference(MarkerVisual.ToString("N")));
            AbsorberScenes.Set(model, "Size", Vector3.one);
            blueprint.SetModelData(model);
            var visual = Engine.CreatePrefab("MarkerVisual");
            visual.AddComponent<LODGroup>();
            visual.AddComponent<AbsorberVisual>();
            // A local marker: fixed to its place, and moved there by the positioning service itself.
            blueprint.positionsStrategy = PositioningStrategies.Static;
            blueprint.defaultLocationAuthority = LocationAuthority.Self;
            // A toolbox item (what "delete all" removes).
            blueprint.metadata["tag"] = AbsConstants.ToolboxTag;
            // Its context menu (018's locatable options).
            AbsorberScenes.Set(blueprint, "_mapLocatableContextOptions",
                Options(new EditMapLocatableContextOption(), new CopyMapLocatableContextOption(), new DeleteMapLocatableContextOption()));

            var entry = ScriptableObject.CreateInstance<ToolBoxEntrySO>();
            entry.name = "Marker entry";
            AbsorberScenes.Set(entry, "blueprint", blueprint);

            Addressables.RegisterAsset("Markers/Group", group, null, "GroupIdentifier");
            Addressables.RegisterAsset("Markers/Marker", entry, MarkerEntry.ToString("N"), "ToolBoxEntry");
            Addressables.RegisterAsset("Markers/MarkerBlueprint", blueprint, MarkerBlueprint.ToString("N"), "Blueprint");
            Addressables.RegisterAsset("Markers/MarkerVisual", visual, MarkerVisual.ToString("N"));
            foreach (var address in new[] { "Markers/Group", "Markers/Marker", "Markers/MarkerBlueprint", "Markers/MarkerVisual" })
                Addressables.AddToBundle(ToolboxBundle, address);
            _camera = Add(AbsorberNetworkedLocatables.CameraMarker(CameraBlueprint));
            _group = Add(AbsorberNetworkedLocatables.LocatableGroup(GroupBlueprint));
            AbsorberAvatar.Register();
        }
    }
}
