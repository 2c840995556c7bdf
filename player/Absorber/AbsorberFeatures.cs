using System.Collections.Generic;
using _Absorber.App.Components.UI.Menu.Layers;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Core.Utility.Audio;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using _Absorber.Infrastructure.Maps.GeoJson.Utilities;
using _Absorber.Infrastructure.Network.FeatureCollections;
using TMPro;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's networked GeoJSON layers (001): the feature-collection manager with its collection prefab (spawned
    /// through the session's network object pool), the feature object manager that draws them, and the edit-visuals
    /// resource whose node prefabs mark a feature's vertices while it is created or edited; the static features (the
    /// overlay layers' requests, such as the OSM labels, drawn with the visuals of the "FeatureVisualizationMapper" resource
    /// and the styles of "OsmCssSelector"). A point's visual opens the feature's menu on a right click.
    /// </summary>
    public static class AbsorberFeatures
    {
        public static void Populate()
        {
            if (NetworkObjectPool.Singleton == null) AbsorberScenes.SceneObject("NetworkObjectPool", typeof(NetworkObjectPool));
            AbsorberScenes.SceneObject("DynamicFeatureObjectManager", typeof(DynamicFeatureObjectManager));
            var collection = Engine.CreatePrefab("NetworkFeatureCollection");
            collection.AddComponent<NetworkObject>();
            collection.AddComponent<NetworkFeatureCollection>();
            var manager = new GameObject("NetworkFeatureCollectionManager");
            manager.SetActive(false);
            manager.AddComponent<NetworkObject>();
            AbsorberScenes.Set(manager.AddComponent<NetworkFeatureCollectionManager>(), "collectionPrefab", collection.GetComponent<NetworkFeatureCollection>());
            manager.SetActive(true);
            AbsorberScenes.SceneObject("StaticFeatures", typeof(StaticFeatureObjectManager), typeof(FeatureRequesterInjector));
        }

        public static void Register()
        {
            var node = Engine.CreatePrefab("GeometryNode").AddComponent<GeometryNodeVisualizer>();
            var midpoint = Engine.CreatePrefab("GeometryMidpoint").AddComponent<GeometryMidpointVisualizer>();
            var prefabs = new FeatureObjectEditVisuals.GeometryVisualizerPrefabs { pointVisualizer = node, midpointVisualizer = midpoint };
            var visuals = ScriptableObject.CreateInstance<FeatureObjectEditVisuals>();
            AbsorberScenes.Set(visuals, "_visualLookup", new Dictionary<DynamicFeatureGeometryType, FeatureObjectEditVisuals.GeometryVisualizerPrefabs>
            {
                [DynamicFeatureGeometryType.Point] = new() { pointVisualizer = node },
                [DynamicFeatureGeometryType.Line] = prefabs,
                [DynamicFeatureGeometryType.Polygon] = prefabs
            });
            Resources.Register(nameof(FeatureObjectEditVisuals), visuals);
            // The UI sounds' table (the clips are not in the repo: the placing and deleting sounds stay silent).
            Resources.Register(nameof(StaticAudioClipLookup), ScriptableObject.CreateInstance<StaticAudioClipLookup>());
            var lookup = ScriptableObject.CreateInstance<DynamicFeatureVisualizationLookup>();
            AbsorberScenes.Set(lookup, "_prefabLookup", new Dictionary<DynamicFeatureGeometryType, GameObject> { [DynamicFeatureGeometryType.Point] = CreatePointPrefab() });
            Resources.Register(nameof(DynamicFeatureVisualizationLookup), lookup);

            Asset<FeatureVisualizationMapper>().PrefabMap["OsmLabel"] = CreateLabelVisual();
            // The styles: no tag overrides, and OSM's default style for every class.
            Asset<FeatureVisualizerTagLookup>();
            AbsorberScenes.Set(Asset<OsmCssSelector>(), "defaultStyle", ScriptableObject.CreateInstance<OsmCssStyle>());
        }

        /// <summary>A Resources asset that the app's ScriptableObject singletons load by type name.</summary>
        static T Asset<T>() where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = typeof(T).Name;
            Resources.Register(asset.name, asset);
            return asset;
        }

        /// <summary>A label feature's visual (an OSM place name): the text and its back plate.</summary>
        static FeatureObjectVisualizer CreateLabelVisual()
        {
            var root = Engine.CreatePrefab("OsmLabelVisual");
            var killable = root.AddComponent<KillableComponentController>();
            var label = root.AddComponent<PointFeatureObjectVisualizer>();
            AbsorberScenes.Set(label, "killableController", killable);
            AbsorberScenes.Set(label, "renderLayer", AbsorberScenes.RenderLayer(root));
            AbsorberScenes.Set(label, "nameLabel", AbsorberScenes.Child(root, "TextLabel").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(label, "backplateRenderer", AbsorberScenes.Child(root, "Backplate").AddComponent<MeshRenderer>());
            return label;
        }

        /// <summary>The point feature's prefab: its pin and name plate, scaled together, on the dynamic-point render layer.</summary>
        static GameObject CreatePointPrefab()
        {
            var root = Engine.CreatePrefab("PointFeature");
            var point = root.AddComponent<PointVisualizerStrategy>();
            AbsorberScenes.Set(point, "renderElement", AbsorberScenes.RenderLayer(root));
            var scale = AbsorberScenes.Child(root, "Scale");
            AbsorberScenes.Set(point, "scaleContainer", scale);
            var name = AbsorberScenes.Child(scale, "Name");
            name.AddComponent<RectTransform>();
            AbsorberScenes.Set(point, "nameLabel", name.AddComponent<TextMeshPro>());
            AbsorberScenes.Set(point, "backplateRenderer", AbsorberScenes.Child(scale, "Backplate").AddComponent<MeshRenderer>());
            AbsorberScenes.Set(point, "pinRenderer", AbsorberScenes.Child(root, "Pin").AddComponent<MeshRenderer>());
            // A right click on the point opens the feature's menu: edit, delete, go to.
            var pointer = root.AddComponent<DynamicFeaturePointerHandler>();
            AbsorberScenes.Set(pointer, "visualizationStrategy", point);
            AbsorberScenes.Set(pointer, "contextOptions", AbsorberContent.Options(new EditFeatureContextOption(),
                new DeleteFeatureContextOption(), new NavigateToFeatureContextOption()));
            return root;
        }
    }
}
