using _Absorber.App.Components.Generic.ProgressBar;
using _Absorber.App.Components.UI.Menu;
using _Absorber.App.MapLocatables.Components;
using _Absorber.App.Tools;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Managers.MapLocatables.Match;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Microsoft.MixedReality.Toolkit.Utilities;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The XR asset menu of a unit (006 SingleAssetMenuComponent, its prefabs are not in the repo, art is blank): held in
    /// the hand, the unit fills its progress bar and opens the menu above it (edit, POV video window, the unit's menu items,
    /// measure, viewshed, radius, track, delete). With it come the "MeasuringTapeDepth" prefab and the audio-clip lookup the
    /// menu reads from Resources, and AbsorberMain's shared locatable values (the selected unit) and viewsheds.
    /// </summary>
    internal static class AbsorberAssetMenu
    {
        public static void Register()
        {
            var tape = Engine.CreatePrefab("MeasuringTapeDepth");
            tape.AddComponent<PointToPointMeasuringTool>();
            Resources.Register("MeasuringTapeDepth", tape);
            var clips = ScriptableObject.CreateInstance<StaticAudioClipLookup>();
            clips.name = nameof(StaticAudioClipLookup);
            Resources.Register(nameof(StaticAudioClipLookup), clips);
        }

        public static void AddToMain()
        {
            AbsorberScenes.SceneObject("MapLocatableValuesNetworkManager", typeof(NetworkObject), typeof(MapLocatableValuesNetworkManager));
            // The viewsheds the menu's Viewshed item counts (the viewshed prefab is not in the repo).
            AbsorberScenes.SceneObject("ViewshedNetworkManager", typeof(NetworkObject), typeof(ViewshedNetworkManager));
        }

        public static SingleAssetMenuComponent CreateComponent()
        {
            var bar = Engine.CreatePrefab("ProgressHoverBar");
            bar.AddComponent<MatchPosition>();
            var progress = bar.AddComponent<ProgressHoverBar>();
            var container = AbsorberScenes.Child(bar, "ScaleContainer");
            AbsorberScenes.Set(progress, "scaleContainer", container.transform);
            AbsorberScenes.Set(progress, "scaleTarget", AbsorberScenes.Child(container, "Fill").transform);
            bar.AddComponent<KillableComponentController>();

            var button = Engine.CreatePrefab("AssetMenuButton");
            AbsorberXrButtons.Link(button, toggle: true);
            button.AddComponent<KillableComponentController>();

            var menu = Engine.CreatePrefab("SingleAssetMenu");
            menu.AddComponent<MatchPosition>();
            var grid = AbsorberScenes.Child(menu, "Buttons");
            grid.AddComponent<GridObjectCollection>();
            grid.AddComponent<MRTKGridCollectionLink>();
            var assetMenu = menu.AddComponent<SingleAssetMenu>();
            AbsorberScenes.Set(assetMenu, "buttonPrefab", button);
            AbsorberScenes.Set(assetMenu, "gridTarget", grid);
            AbsorberScenes.Set(assetMenu, "_videoWindow", AbsorberVideoWindow.Add(menu));
            menu.AddComponent<KillableComponentController>();

            var component = ScriptableObject.CreateInstance<SingleAssetMenuComponent>();
            component.name = nameof(SingleAssetMenuComponent);
            AbsorberScenes.Set(component, "menuPrefab", assetMenu);
            AbsorberScenes.Set(component, "progressBarPrefab", progress);
            var icon = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
            foreach (var sprite in new[] { "deleteSprite", "focusSprite", "viewshedSprite", "measureSprite", "radiusSprite", "editSprite", "videoWindowSprite" })
                AbsorberScenes.Set(component, sprite, icon);
            return component;
        }
    }
}
