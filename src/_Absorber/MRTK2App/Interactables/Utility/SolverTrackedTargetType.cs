/*
 * Switches the SolverHandler on this GameObject between tracking the head and tracking a hand
 * joint. Each method fetches the handler from this object again, overwriting the serialized
 * reference, and does nothing if there is none.
 */
using System;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Utility
{
    /// <summary>
    /// Simple switcher for SolverHandler's tracking target type
    /// </summary>
    [Obsolete]
    public class SolverTrackedTargetType : MonoBehaviour
    {
        [SerializeField] SolverHandler solverHandler;

        public void ChangeTrackedTargetTypeHead()
        {
            solverHandler = gameObject.GetComponent<SolverHandler>();
            if (solverHandler != null)
            {
                solverHandler.TrackedTargetType = TrackedObjectType.Head;
            }
        }

        public void ChangeTrackedTargetTypeHandJoint()
        {
            solverHandler = gameObject.GetComponent<SolverHandler>();
            if (solverHandler != null)
            {
                // Which hand and joint are followed comes from the handler's own existing
                // settings.
                solverHandler.TrackedTargetType = TrackedObjectType.HandJoint;
            }
        }
    }
}
