using System.Collections.Generic;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures.Visualizers;
using _Absorber.Infrastructure.Network.FeatureCollections;
using TMPro;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's networked feature collections (their prefabs are not in the repo): the network object pool, the
    /// collection manager with its collection prefab (which loads the vector layer services on the server), the dynamic
    /// feature manager that draws every collection's features, and the "DynamicFeatureVisualizationLookup" resource with
    /// the point visual it pools; the static features (the overlay layers' requests, such as the OSM labels, drawn with the
    /// visuals of the "FeatureVisualizationMapper" resource and the styles of "OsmCssSelector").
    /// </summary>
    public static class AbsorberFeatures
    {
        public static void Populate()
        {
            AbsorberScenes.SceneObject("NetworkObjectPool", typeof(NetworkObjectPool));
            AbsorberScenes.Set(Asset<DynamicFeatureVisualizationLookup>(), "_prefabLookup", new Dictionary<DynamicFeatureGeometryType, GameObject>
            {
                [DynamicFeatureGeometryType.Point] = CreatePointVisual()
            });
            AbsorberScenes.SceneObject("DynamicFeatureObjectManager", typeof(DynamicFeatureObjectManager));

            var collectionPrefab = Engine.CreatePrefab("NetworkFeatureCollection");
            collectionPrefab.AddComponent<NetworkObject>();
            var collection = collectionPrefab.AddComponent<NetworkFeatureCollection>();
            NetworkManager.Singleton.NetworkConfig.Prefabs.Add(new NetworkPrefab { Prefab = collectionPrefab });
            var managerObject = new GameObject("NetworkFeatureCollectionManager");
            managerObject.SetActive(false);
            managerObject.AddComponent<NetworkObject>();
            AbsorberScenes.Set(managerObject.AddComponent<NetworkFeatureCollectionManager>(), "collectionPrefab", collection);
            managerObject.SetActive(true);

            Asset<FeatureVisualizationMapper>().PrefabMap["OsmLabel"] = CreateLabelVisual();
            // The styles: no tag overrides, and OSM's default style for every class.
            Asset<FeatureVisualizerTagLookup>();
            AbsorberScenes.Set(Asset<OsmCssSelector>(), "defaultStyle", ScriptableObject.CreateInstance<OsmCssStyle>());
            AbsorberScenes.SceneObject("StaticFeatures", typeof(StaticFeatureObjectManager), typeof(FeatureRequesterInjector));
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
            AbsorberScenes.Set(label, "renderLayer", root.AddComponent<RenderLayerElement>());
            AbsorberScenes.Set(label, "nameLabel", AbsorberScenes.Child(root, "TextLabel").AddComponent<TextMeshPro>());
            AbsorberScenes.Set(label, "backplateRenderer", AbsorberScenes.Child(root, "Backplate").AddComponent<MeshRenderer>());
            return label;
        }

        /// <summary>A point feature's visual: the name label in its scale container, the back plate and the pin.</summary>
        static GameObject CreatePointVisual()
        {
            var root = Engine.CreatePrefab("DynamicPointVisual");
            var point = root.AddComponent<PointVisualizerStrategy>();
            AbsorberScenes.Set(point, "renderElement", root.AddComponent<RenderLayerElement>());
            var scale = AbsorberScenes.Child(root, "ScaleContainer");
            AbsorberScenes.Set(point, "scaleContainer", scale);
            AbsorberScenes.Set(point, "nameLabel", AbsorberScenes.Child(scale, "Name").AddComponent<TextMeshPro>());
            var plate = AbsorberScenes.Child(scale, "Backplate");
            AbsorberScenes.Set(point, "backplateRenderer", AbsorberScenes.Child(plate, "Plate").AddComponent<MeshRenderer>());
            AbsorberScenes.Set(point, "pinRenderer", AbsorberScenes.Child(root, "Pin").AddComponent<MeshRenderer>());
            return root;
        }
    }
}
