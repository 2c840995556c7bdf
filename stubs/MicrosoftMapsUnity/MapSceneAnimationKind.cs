// Stand-in for the Bing Maps SDK's Microsoft.Maps.Unity.MapSceneAnimationKind (map SDK): how the map moves to a new scene.
namespace Microsoft.Maps.Unity
{
    public enum MapSceneAnimationKind
    {
        None,
        Linear,
        SmoothLinear,
        Bow
    }
}
