// Stand-in for Unity's UnityEngine.UIElements.LengthUnit (UI Toolkit): unit of a Length.
namespace UnityEngine.UIElements
{
    public enum LengthUnit
    {
        Pixel = 0,
        Percent = 1
    }
}
