// Stand-in for Unity's UnityEngine.Rendering.ShadowSamplingMode (core module): how a depth texture is sampled.
namespace UnityEngine.Rendering
{
    public enum ShadowSamplingMode
    {
        CompareDepths,
        RawDepth,
        None
    }
}
