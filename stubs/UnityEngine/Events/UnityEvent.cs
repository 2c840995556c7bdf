// Stand-in for Unity's UnityEngine.Events.UnityEvent (core module): persistent calls, then the listeners added at run time, called in order by Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction call) => AddDelegate(call);

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke()
        {
            InvokePersistentCalls();
            foreach (var d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }
}
