// Stand-in for Unity's UnityEngine.UIElements.INotifyValueChangedExtensions (UI Toolkit): RegisterValueChangedCallback on value elements.
namespace UnityEngine.UIElements
{
    public static class INotifyValueChangedExtensions
    {
        public static bool RegisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler handler)
            {
                handler.RegisterCallback(callback);
                return true;
            }
            return false;
        }

        public static bool UnregisterValueChangedCallback<T>(this INotifyValueChanged<T> control, EventCallback<ChangeEvent<T>> callback)
        {
            if (control is CallbackEventHandler handler)
            {
                handler.UnregisterCallback(callback);
                return true;
            }
            return false;
        }
    }
}
