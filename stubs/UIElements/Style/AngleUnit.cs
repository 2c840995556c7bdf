// Stand-in for Unity's UnityEngine.UIElements.AngleUnit (UI Toolkit): unit of an Angle.
namespace UnityEngine.UIElements
{
    public enum AngleUnit
    {
        Degree = 0,
        Gradian = 1,
        Radian = 2,
        Turn = 3
    }
}
