using System;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Core.Utility.Enum.PositionStrategy;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.SaveMapper;
using _Absorber.Infrastructure.AbsorberApp.ToolBox.ToolBoxEntry;
using _Absorber.Infrastructure.Groups;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Pools;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Absorber.Player
{
    /// <summary>
    /// The app's Addressables content (bundles the catalog on the file server lists; their assets are not in the repo):
    /// the toolbox bundle with its group identifier, a marker entry and the marker's blueprint, addressed by their GUIDs
    /// as ContentManager, ToolBoxEntryProvider and BlueprintsProvider look them up; and the resources the toolbox and the
    /// model pool load (LegacyMapper, AbsorberModelPool and its AbsorberModelSkeleton).
    /// </summary>
    public static class AbsorberContent
    {
        public const string ToolboxBundle = "toolbox_markers";
        public static readonly Guid MarkerEntry = new("5d0f7a52-3b8e-4a61-9c2e-0a1f6b7c8d90");
        public static readonly Guid MarkerBlueprint = new("9e4c2b17-6f3a-4d58-8b0e-1c2d3e4f5a6b");

        public static void Register()
        {
            Resources.Register("LegacyMapper", ScriptableObject.CreateInstance<LegacyBlueprintSaveMapper>());
            Resources.Register("AbsorberModelSkeleton", AbsorberLocatables.CreateModelSkeleton());
            Resources.Register("AbsorberModelPool", ScriptableObject.CreateInstance<AbsorberModelPool>());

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
            // A local marker: fixed to its place, and moved there by the positioning service itself.
            blueprint.positionsStrategy = PositioningStrategies.Static;
            blueprint.defaultLocationAuthority = LocationAuthority.Self;

            var entry = ScriptableObject.CreateInstance<ToolBoxEntrySO>();
            entry.name = "Marker entry";
            AbsorberScenes.Set(entry, "blueprint", blueprint);

            Addressables.RegisterAsset("Markers/Group", group, null, "GroupIdentifier");
            Addressables.RegisterAsset("Markers/Marker", entry, MarkerEntry.ToString("N"), "ToolBoxEntry");
            Addressables.RegisterAsset("Markers/MarkerBlueprint", blueprint, MarkerBlueprint.ToString("N"), "Blueprint");
            foreach (var address in new[] { "Markers/Group", "Markers/Marker", "Markers/MarkerBlueprint" })
                Addressables.AddToBundle(ToolboxBundle, address);
        }
    }
}
