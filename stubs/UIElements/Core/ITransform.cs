// Stand-in for Unity's UnityEngine.UIElements.ITransform (UI Toolkit): position, rotation and scale of an element.
namespace UnityEngine.UIElements
{
    public interface ITransform
    {
        Vector3 position { get; set; }
        Quaternion rotation { get; set; }
        Vector3 scale { get; set; }
        Matrix4x4 matrix { get; }
    }
}
