/*
 * An MRTK solver that, on every solver update, sets its goal pose to the externally assigned
 * WorldCenter position and NorthRotation rotation.
 */
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace _Absorber.MRTK2App.MapLoctables.WorldFusion
{
    public class WorldFusionAlignmentSolver : Solver
    {
        public Quaternion NorthRotation { get; set; }
        public Vector3 WorldCenter { get; set; }

        public override void SolverUpdate()
        {
            GoalPosition = WorldCenter;
            GoalRotation = NorthRotation;
        }
    }
}
