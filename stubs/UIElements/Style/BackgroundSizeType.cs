// Stand-in for Unity's UnityEngine.UIElements.BackgroundSizeType (UI Toolkit): how a background image is sized.
namespace UnityEngine.UIElements
{
    public enum BackgroundSizeType
    {
        Length,
        Cover,
        Contain
    }
}
