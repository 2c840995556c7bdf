using System;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using _Absorber.Infrastructure.Maps.Layers;
using _Absorber.Infrastructure.Maps.MapSDK;
using Unity.Netcode;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// AbsorberMain's 3D tilesets and active vector layers (their prefabs are not in the repo): the tileset pin manager with
    /// its pin and layer prefabs (a networked tileset pin each), the tilesets' shared state, the loader that registers the
    /// tilesets of the model-layer services, and the active vector layers' manager and shared state, with their shared
    /// features and the visualizer that builds a locatable per feature from its template blueprint.
    /// </summary>
    public static class AbsorberTilesets
    {
        public static void Populate()
        {
            // The pin manager first: the shared state listens to it once spawned.
            var pins = new GameObject("TilesetPinManager");
            pins.SetActive(false);
            var pinManager = pins.AddComponent<TilesetPinManager>();
            AbsorberScenes.Set(pinManager, "tilesetPinPrefab", TilesetPrefab("TilesetPin"));
            AbsorberScenes.Set(pinManager, "tilesetLayerPrefab", TilesetPrefab("TilesetLayer"));
            pins.SetActive(true);
            AbsorberScenes.SceneObject("TilesetNetworkManager", typeof(NetworkObject), typeof(TilesetNetworkManager));
            AbsorberScenes.SceneObject("TilesetServiceLoader", typeof(TilesetServiceLoader));

            // The active vector layers of the services (switched on from the layer menus) with their shared state.
            AbsorberScenes.SceneObject("ActiveVectorLayerState", typeof(NetworkObject), typeof(ActiveVectorLayerServiceNetworkManager));
            AbsorberScenes.SceneObject("ActiveVectorLayerManager", typeof(ActiveVectorLayerManager));
            var activeVectors = new GameObject("ActiveVectorLayers");
            activeVectors.SetActive(false);
            activeVectors.AddComponent<NetworkObject>();
            var visualizer = activeVectors.AddComponent<ActiveVectorLayerVisualizer>();
            AbsorberScenes.Set(visualizer, "templateBlueprint", TemplateBlueprint());
            AbsorberScenes.Set(activeVectors.AddComponent<ActiveVectorNetworkManager>(), "visualizer", visualizer);
            activeVectors.SetActive(true);
        }

        static GameObject TilesetPrefab(string name)
        {
            var prefab = Engine.CreatePrefab(name);
            prefab.AddComponent<NetworkObject>();
            prefab.AddComponent<NetworkedTilesetPin>();
            return prefab;
        }

        /// <summary>What an active feature's blueprint is cloned from: a local locatable placed where the feature is.</summary>
        static MapLocatableFactoryBlueprint TemplateBlueprint() => AbsorberDevices.Blueprint<MapLocatableFactoryBlueprint>("ActiveFeature",
            new Guid("3f8b1d26-94c7-4a5e-b0d2-6e1c7a9f4b35"), AbsorberLocatables.CreateMarkerSkeleton());
    }
}
