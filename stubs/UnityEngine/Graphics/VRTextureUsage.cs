// Stand-in for Unity's UnityEngine.VRTextureUsage (core module): whether a render texture is used by an XR eye buffer; data only.
namespace UnityEngine
{
    public enum VRTextureUsage
    {
        None,
        OneEye,
        TwoEyes,
        DeviceSpecific
    }
}
