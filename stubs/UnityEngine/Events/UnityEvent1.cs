// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (core module): persistent calls (methods without an argument or taking the event's), then the
// listeners added at run time, called in order by Invoke.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent() { }

        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0)
        {
            InvokePersistentCalls(new[] { typeof(T0) }, new object[] { arg0 });
            foreach (var d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
