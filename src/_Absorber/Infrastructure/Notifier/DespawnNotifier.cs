/*
 * Raises Disposed once a cancellation token passed to RegisterToken is cancelled, so a despawn is
 * reported through the same INotifyOnDestroy event as a destroy.
 */
using System.Threading;
using _Absorber.Core.Notifier;
using UnityEngine;

namespace _Absorber.Infrastructure.Notifier
{
    [DisallowMultipleComponent]
    public class DespawnNotifier : MonoBehaviour, INotifyOnDestroy
    {
        public event INotifyOnDestroy.Destroyed Disposed;
        

        public void RegisterToken(CancellationToken despawnToken)
        {
            // A token that is already cancelled fires the event at once instead of registering a
            // callback; each registered token fires Disposed separately.
            if (despawnToken.IsCancellationRequested)
            {
                OnObjectDespawned();
                return;
            }
            despawnToken.Register(OnObjectDespawned);
        }
        
        private void OnObjectDespawned()
        {
            Disposed?.Invoke();
        }
    }
    
}
