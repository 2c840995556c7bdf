/*
 * Keeps an MRTK ObjectManipulator in step with network ownership. A manipulation is ended when it
 * starts without write access or true ownership, or when the ownership manager reports an RPC
 * response whose type matches resetFlags. The end is deferred by one frame and tied to the
 * component's destroy token. Both references must be assigned before Awake, and OnDestroy
 * unsubscribes from both sources.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Managers.Network.Utility;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Utility

{
    [AbsLog()]
    public class ObjectManipulatorOwnershipController : MonoBehaviour
    {
        [SerializeField] private ObjectManipulator manipulator;
        [SerializeField] private NetworkObjectOwnershipManager ownershipManager;

        [SerializeField, Tooltip("Only allow the object manipulator to activate if its possible to gain ownership on the object")]
        private bool ownershipRequiredForManip = true;

        [SerializeField, Tooltip("If the ownership manager receives one of these events, it will stop the ObjectManipulator's current action")]
        private NetworkObjectOwnershipManager.OwnershipEventType resetFlags = NetworkObjectOwnershipManager.OwnershipEventType.Gained |
                                                                              NetworkObjectOwnershipManager.OwnershipEventType.MissingRole |
                                                                              NetworkObjectOwnershipManager.OwnershipEventType.Lost;

        private void Awake()
        {

            if (manipulator == null || ownershipManager == null)
            {
                // The exception carries no parameter name, so the log does not say which of the
                // two references is missing.
                throw new ArgumentNullException();
            }

            ownershipManager.OnOwnershipRPCResponse += OnResponse;
            manipulator.OnManipulationStarted.AddListener(OnManipStarted);
        }

        private void OnDestroy()
        {
            if (ownershipManager != null)
            {
                ownershipManager.OnOwnershipRPCResponse -= OnResponse;
            }

            if (manipulator != null)
            {
                manipulator.OnManipulationStarted.RemoveListener(OnManipStarted);
            }
        }

        private void OnManipStarted(ManipulationEventData eventData)
        {
            // With the requirement turned off, every manipulation is left to run.
            if (!ownershipRequiredForManip || manipulator == null || ownershipManager == null)
            {
                return;
            }

            // Either write access or true ownership is enough to keep the grab.
            if (ownershipManager.CanWriteData || ownershipManager.IsTrueOwner)
            {
                return;
            }

            // The forced end happens on the next frame, after this start callback has returned,
            // rather than inside it.
            ReleaseManip(destroyCancellationToken).Forget();
        }

        private void OnResponse(NetworkObjectOwnershipManager.OwnershipEventType e)
        {
            // Matches when the event carries any one of the bits in resetFlags, so a single
            // event type is enough to end the manipulation.
            if ((resetFlags & e) != 0 && manipulator != null)
            {
                // destroyCancellationToken cancels the pending release if this component is
                // destroyed first.
                ReleaseManip(destroyCancellationToken).Forget();
            }
        }

        private async UniTaskVoid ReleaseManip(CancellationToken token)
        {
            await UniTask.NextFrame(token);

            // The manipulator is checked again because it can be destroyed during the one-frame
            // wait.
            if (token.IsCancellationRequested || manipulator == null)
            {
                return;
            }

            manipulator.ForceEndManipulation();
        }

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ObjectManipulatorOwnershipController>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at play start before scenes load. If static state survived from an earlier session,
        /// it replaces a logger that was already built so a fresh one is created.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ObjectManipulatorOwnershipController>());
            }
        }
    }
}
