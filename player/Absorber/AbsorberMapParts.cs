using _Absorber.App.Map.OnlineMaps.Utility;
using _Absorber.Infrastructure.Maps.CameraControllers;
using UnityEngine;

namespace Absorber.Player
{
    /// <summary>
    /// Parts of the "OnlineAbsorberMap" prefab beside the Online Maps controller: the pin prefab the map's pin factory
    /// clones, and the orthographic depth camera above the map whose renders CamHeightData samples for terrain heights.
    /// </summary>
    internal static class AbsorberMapParts
    {
        public static void Add(GameObject mapObject, Object controller)
        {
            var pin = Engine.CreatePrefab("MapPin");
            pin.AddComponent<OnlineMapsPin>();
            AbsorberScenes.Set(controller, "<PinPrefab>k__BackingField", pin);

            // Looks straight down on the map from 2.5 m; the view covers the largest map (2 m across).
            var depthObject = AbsorberScenes.Child(mapObject, "DepthCamera");
            depthObject.transform.localPosition = new Vector3(0f, 2.5f, 0f);
            depthObject.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            var depthCamera = depthObject.AddComponent<Camera>();
            depthCamera.orthographic = true;
            depthCamera.orthographicSize = 1f;
            depthCamera.aspect = 1f;
            depthCamera.nearClipPlane = 0.01f;
            depthCamera.farClipPlane = 5f;
            var provider = depthObject.AddComponent<CamHeightPositioningStrategyProvider>();
            AbsorberScenes.Set(provider, "depthCam", depthCamera);
        }
    }
}
