// Stand-in for Unity's UnityEditor.Events.UnityEventTools (editor): adds a persistent call to an event, as the inspector does
// when a scene or prefab is built (the player builds them in code).
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddStringPersistentListener(UnityEventBase unityEvent, UnityAction<string> call, string argument)
            => unityEvent.AddPersistentCall(call.Target as UnityEngine.Object, call.Method.Name, argument);

        public static void AddBoolPersistentListener(UnityEventBase unityEvent, UnityAction<bool> call, bool argument)
            => unityEvent.AddPersistentCall(call.Target as UnityEngine.Object, call.Method.Name, null, PersistentListenerMode.Bool, argument);

        public static void AddVoidPersistentListener(UnityEventBase unityEvent, UnityAction call)
            => unityEvent.AddPersistentCall(call.Target as UnityEngine.Object, call.Method.Name, null);

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
            => unityEvent.AddPersistentCall(call.Target as UnityEngine.Object, call.Method.Name, null, PersistentListenerMode.EventDefined);
    }
}
