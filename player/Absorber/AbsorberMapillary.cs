using _Absorber.Core.ObjectPool.BasicComponents;
using _Absorber.Infrastructure.Maps.GeoJson.Impl;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// The street images' visual (its art is not in the repo): the "FeatureVisualizationMapper" resource's visual for the
    /// image points the Mapillary overlay parses from its vector tiles, facing the image's compass angle, flat or panoramic.
    /// </summary>
    internal static class AbsorberMapillary
    {
        public static void Register()
        {
            var root = Engine.CreatePrefab("MapillaryImageVisual");
            var image = root.AddComponent<MapillaryImagePointVisualizer>();
            AbsorberScenes.Set(image, "killableController", root.AddComponent<KillableComponentController>());
            AbsorberScenes.Set(image, "renderLayer", AbsorberScenes.RenderLayer(root));
            var forward = AbsorberScenes.Child(root, "Forward");
            AbsorberScenes.Set(image, "forwardVisual", forward.transform);
            AbsorberScenes.Set(image, "imageMesh", AbsorberScenes.Child(forward, "Image"));
            AbsorberScenes.Set(image, "panoMesh", AbsorberScenes.Child(forward, "Pano"));
            Resources.Load<FeatureVisualizationMapper>(nameof(FeatureVisualizationMapper)).PrefabMap["MapillaryImage"] = image;
        }
    }
}
