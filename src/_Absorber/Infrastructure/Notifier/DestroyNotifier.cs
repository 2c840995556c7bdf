/*
 * Raises Disposed when this component's destroyCancellationToken is cancelled, which Unity does as
 * the MonoBehaviour is destroyed; the callback is hooked up in Awake.
 */
using _Absorber.Core.Notifier;
using UnityEngine;

namespace _Absorber.Infrastructure.Notifier
{
    [DisallowMultipleComponent]
    public sealed class DestroyNotifier : MonoBehaviour, INotifyOnDestroy
    {
        public event INotifyOnDestroy.Destroyed Disposed;

        private void Awake()
        {
            // If the token is already cancelled by Awake, the event is raised immediately rather
            // than registered.
            if (destroyCancellationToken.IsCancellationRequested)
            {
                OnObjectDestroyed();
                return;
            }
            destroyCancellationToken.Register(OnObjectDestroyed);
        }

        private void OnObjectDestroyed()
        {
            Disposed?.Invoke();
        }
    }
    
}
