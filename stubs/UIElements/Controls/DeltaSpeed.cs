// Stand-in for Unity's UnityEngine.UIElements.DeltaSpeed (UI Toolkit): speed of a drag on a value field's label.
namespace UnityEngine.UIElements
{
    public enum DeltaSpeed
    {
        Fast = 0,
        Normal = 1,
        Slow = 2
    }
}
