// Stand-in for Unity's UnityEngine.XR.Hands.Handedness: which hand an XR Hands joint belongs to.
namespace UnityEngine.XR.Hands
{
    public enum Handedness
    {
        Invalid = 0,
        Left = 1,
        Right = 2,
    }
}
