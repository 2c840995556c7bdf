// Stand-in for Unity's UnityEngine.UIElements.ChangeEvent (UI Toolkit): sent when a field's value changes; carries the old and new value.
namespace UnityEngine.UIElements
{
    public class ChangeEvent<T> : EventBase<ChangeEvent<T>>, IChangeEvent
    {
        public T previousValue { get; protected set; }
        public T newValue { get; protected set; }

        public static ChangeEvent<T> GetPooled(T previousValue, T newValue)
        {
            ChangeEvent<T> e = GetPooled();
            e.previousValue = previousValue;
            e.newValue = newValue;
            return e;
        }

        protected override void Init()
        {
            base.Init();
            previousValue = default;
            newValue = default;
        }
    }
}
