/*
 * Orbital solver that raises events when its solver handler's transform target appears or
 * disappears and when the tracked hand changes. It only positions while a target exists.
 * SolverUpdate compares the current state with what it remembered from the previous call, so each
 * event fires once per change rather than every frame.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    /// <summary>
    /// Orbital solver that also reports when its tracked target (for example a hand) appears or
    /// disappears, and when the tracked hand changes.
    /// </summary>
    public class ExtendedOrbitalSolver : Orbital
    {
        [Serializable]
        public class HandednessEvent : UnityEvent<Handedness>
        {
        }

        public UnityEvent OnTrackedTransformFound = new UnityEvent();

        public UnityEvent OnTrackedTransformLost = new UnityEvent();

        public HandednessEvent OnHandednessChanged = new HandednessEvent();

        /// <summary>
        /// Starts false, so a target already present on the first update raises
        /// OnTrackedTransformFound once.
        /// </summary>
        private bool _wasTargetInScene;

        /// <summary>
        /// Starts at None, so a first tracked hand other than None raises OnHandednessChanged on
        /// the first update.
        /// </summary>
        private Handedness _lastHandedness = Handedness.None;

        public bool IsTransformTargetInScene => SolverHandler != null && SolverHandler.TransformTarget != null;

        public override void SolverUpdate()
        {
            bool isTargetInScene = IsTransformTargetInScene;
            if (isTargetInScene != _wasTargetInScene)
            {
                _wasTargetInScene = isTargetInScene;
                if (isTargetInScene)
                {
                    OnTrackedTransformFound.Invoke();
                }
                else
                {
                    OnTrackedTransformLost.Invoke();
                }
            }

            if (SolverHandler != null && SolverHandler.CurrentTrackedHandedness != _lastHandedness)
            {
                _lastHandedness = SolverHandler.CurrentTrackedHandedness;
                OnHandednessChanged.Invoke(_lastHandedness);
            }

            // Without a target, the base Orbital update is skipped.
            if (isTargetInScene)
            {
                base.SolverUpdate();
            }
        }
    }
}
