using System.Collections.Generic;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Network.Render;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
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
    /// the point visual it pools.
    /// </summary>
    public static class AbsorberFeatures
    {
        public static void Populate()
        {
            AbsorberScenes.SceneObject("NetworkObjectPool", typeof(NetworkObjectPool));
            var lookup = ScriptableObject.CreateInstance<DynamicFeatureVisualizationLookup>();
            lookup.name = nameof(DynamicFeatureVisualizationLookup);
            AbsorberScenes.Set(lookup, "_prefabLookup", new Dictionary<DynamicFeatureGeometryType, GameObject>
            {
                [DynamicFeatureGeometryType.Point] = CreatePointVisual()
            });
            Resources.Register(nameof(DynamicFeatureVisualizationLookup), lookup);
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
