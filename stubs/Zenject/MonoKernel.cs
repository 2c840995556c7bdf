// Stand-in for Zenject's Zenject.MonoKernel: the component that drives a context's IInitializable (Start), ITickable (Update), ILateTickable (LateUpdate), IFixedTickable (FixedUpdate) and IDisposable (OnDestroy).
using UnityEngine;

namespace Zenject
{
    [DefaultExecutionOrder(-4000)]
    public class MonoKernel : MonoBehaviour
    {
        LifecycleManager lifecycle;

        internal void Setup(LifecycleManager manager)
        {
            lifecycle = manager;
        }

        public bool IsDestroyed { get; private set; }

        public virtual void Start() => lifecycle?.Initialize();

        public virtual void Update() => lifecycle?.Tick();

        public virtual void FixedUpdate() => lifecycle?.FixedTick();

        public virtual void LateUpdate() => lifecycle?.LateTick();

        public virtual void OnDestroy()
        {
            IsDestroyed = true;
            lifecycle?.Dispose();
        }
    }
}
