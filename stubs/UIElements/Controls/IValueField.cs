// Stand-in for Unity's UnityEngine.UIElements.IValueField (UI Toolkit): a field whose value can be dragged.
namespace UnityEngine.UIElements
{
    public interface IValueField<T>
    {
        T value { get; set; }
        void ApplyInputDeviceDelta(Vector3 delta, DeltaSpeed speed, T startValue);
        void StartDragging();
        void StopDragging();
    }
}
