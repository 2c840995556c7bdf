// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.Solvers.HandConstraint: keeps the object beside a tracked hand and
// raises events when a hand becomes or stops being the tracked one.
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    public class HandConstraint : Solver
    {
        [SerializeField]
        private bool hideHandCursorsOnActivate = true;

        [SerializeField]
        private UnityEvent onFirstHandDetected = new UnityEvent();

        [SerializeField]
        private UnityEvent onLastHandLost = new UnityEvent();

        [SerializeField]
        private UnityEvent onHandActivate = new UnityEvent();

        [SerializeField]
        private UnityEvent onHandDeactivate = new UnityEvent();

        private Handedness lastHandedness = Handedness.None;

        public bool HideHandCursorsOnActivate
        {
            get => hideHandCursorsOnActivate;
            set => hideHandCursorsOnActivate = value;
        }

        public UnityEvent OnFirstHandDetected
        {
            get => onFirstHandDetected;
            set => onFirstHandDetected = value;
        }

        public UnityEvent OnLastHandLost
        {
            get => onLastHandLost;
            set => onLastHandLost = value;
        }

        public UnityEvent OnHandActivate
        {
            get => onHandActivate;
            set => onHandActivate = value;
        }

        public UnityEvent OnHandDeactivate
        {
            get => onHandDeactivate;
            set => onHandDeactivate = value;
        }

        public override void SolverUpdate()
        {
            // The active hand is let go before the handler looks for a hand again: the deactivate listeners ask the handler which
            // hand it was, and a lost hand is no longer the handler's.
            if (lastHandedness != Handedness.None &&
                !(CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()?.IsHandTracked(lastHandedness) == true && IsValidHand(lastHandedness)))
            {
                onHandDeactivate?.Invoke();
                onLastHandLost?.Invoke();
                lastHandedness = Handedness.None;
            }

            SolverHandler?.RefreshTrackedObject();
            Handedness current = SolverHandler != null ? SolverHandler.CurrentTrackedHandedness : Handedness.None;
            if (current != Handedness.None && !IsValidHand(current)) current = Handedness.None;
            if (current != lastHandedness)
            {
                if (lastHandedness != Handedness.None)
                {
                    onHandDeactivate?.Invoke();
                    if (current == Handedness.None) onLastHandLost?.Invoke();
                }

                if (current != Handedness.None)
                {
                    if (lastHandedness == Handedness.None) onFirstHandDetected?.Invoke();
                    onHandActivate?.Invoke();
                }

                lastHandedness = current;
            }

            Transform target = SolverHandler != null ? SolverHandler.TransformTarget : null;
            if (target != null && current != Handedness.None)
            {
                GoalPosition = target.position + (SolverHandler.AdditionalOffset);
                GoalRotation = target.rotation;
            }
        }

        /// <summary>Whether the tracked hand may hold the object (any tracked hand here).</summary>
        protected virtual bool IsValidHand(Handedness hand) => true;
    }
}
