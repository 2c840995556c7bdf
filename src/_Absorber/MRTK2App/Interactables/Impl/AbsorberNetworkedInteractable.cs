/*
 * Ties manipulation of a network-spawned object to network ownership. On spawn it gathers every
 * ObjectManipulator in its children, finds the NetworkObjectOwnershipManager on the same object,
 * and subscribes to both. Starting a manipulation requests ownership and ending one schedules a
 * delayed return, with one shared cancellation source letting a new grab cancel a return still
 * pending. When the ownership manager reports a missing role, lost ownership or an override, all
 * child manipulations are forced to end. Despawn removes the manipulator listeners.
 */
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.Utils;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.MRTK2App.Interactables.Abstract;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.MRTK2App.Interactables.Impl
{
    [RequireComponent(typeof(NetworkObjectOwnershipManager))]
    [AbsLog]
    public abstract class AbsorberNetworkedInteractable : AbsNetworkBehaviour, IAbsorberInteractable
    {
        private static System.Lazy<ILogger> _loggerLazy = new (ZLog.GetLogger<AbsorberNetworkedInteractable>);
        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// After each scene load, a logger that was already created is dropped and the lazy wrapper
        /// is replaced, so the next log call fetches a new one from ZLog; a wrapper never used is
        /// kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(ZLog.GetLogger<AbsorberNetworkedInteractable>);
            }
        }
        
        private ObjectManipulator[] _manipulators;
        protected NetworkObjectOwnershipManager OwnershipManager;

        /// <summary>
        /// Holds the token for the pending delayed ownership return; it is replaced on every
        /// manipulation start.
        /// </summary>
        private CancellationTokenSource _returnCts = new();

        public virtual void OnHoverEnd(ManipulationEventData data) { }
        public virtual void OnHoverStart(ManipulationEventData data) { }

        public virtual void OnManipulationStart(ManipulationEventData data)
        {
            // Cancelling first stops a return scheduled by an earlier release, so ownership is not
            // handed back mid-grab; the new source is linked to the despawn token, so a later
            // return is also cancelled on despawn.
            _returnCts.Cancel();
            _returnCts = CancellationTokenSource.CreateLinkedTokenSource(this.despawnCancellationToken);
            OwnershipManager.RequestOwnership(this);
        }

        public virtual void OnManipulationEnd(ManipulationEventData data)
        {
            // The task is not awaited; if a manipulation starts again before the delay of 30
            // elapses, this token is cancelled and ownership stays here.
            OwnershipManager.ReturnOwnershipDelayed(this, 30, _returnCts.Token).Forget();
        }

        public override void OnNetworkSpawn()
        {
            base.OnNetworkSpawn();
            // Child manipulators are looked up only when none are cached, so a respawn reuses the
            // earlier array.
            if (_manipulators == null || _manipulators.Length == 0)
            {
                _manipulators = GetComponentsInChildren<ObjectManipulator>();
            }

            OwnershipManager = GetComponent<NetworkObjectOwnershipManager>();
            
            OwnershipManager.OnOwnershipRPCResponse += OnOwnershipUpdateEvent;
            
            foreach (var m in _manipulators)
            {
                m.OnManipulationStarted.AddListener(OnManipulationStart);
                m.OnManipulationEnded.AddListener(OnManipulationEnd);
                m.OnHoverEntered.AddListener(OnHoverStart);
                m.OnHoverExited.AddListener(OnHoverEnd);
            }
        }

        public override void OnNetworkDespawn()
        {
            if (_manipulators != null)
            {
                foreach (var m in _manipulators)
                {
                    m.OnManipulationStarted.RemoveListener(OnManipulationStart);
                    m.OnManipulationEnded.RemoveListener(OnManipulationEnd);
                    m.OnHoverEntered.RemoveListener(OnHoverStart);
                    m.OnHoverExited.RemoveListener(OnHoverEnd);
                }
            }

            base.OnNetworkDespawn();
        }

        protected void OnOwnershipUpdateEvent(NetworkObjectOwnershipManager.OwnershipEventType e)
        {
            // Only these three event kinds end interaction; any other kind, such as Gained,
            // returns here without effect.
            if (!(e == NetworkObjectOwnershipManager.OwnershipEventType.MissingRole
                  | e == NetworkObjectOwnershipManager.OwnershipEventType.Lost
                  | e == NetworkObjectOwnershipManager.OwnershipEventType.Override))
            {
                return;
            }
            
            Logger.Trace(this, $"OnOwnershipUpdateEvent, forcing manip end: {e}");

            if (_manipulators == null)
                return;
            
            foreach (var m in _manipulators)
            {
                // Ends every child manipulation once this client has lost, or may not hold,
                // ownership of the object.
                m.ForceEndManipulation();
            }
        }
    }
}
