/*
 * Runs the attached SolverHandler for a set time after enable, then stops it. On enable it finds
 * or adds a SolverHandler, turns solver updates on, and schedules DisableSolver after the
 * configured delay. When that fires, updates stop. If the reset flag is set, the local rotation's
 * x and z components are zeroed and the offset is added to the local position.
 */
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;


/// <summary>
///  Solver can rotate gameObject while it is used , putting it back to original Rotation to enable transform.forward rotation.
/// </summary>
namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{


    public class SolverControllerExtension : UnityEngine.MonoBehaviour
    {

        [SerializeField] float _activationDuratiom = 1f;
        [SerializeField] bool isResetRotationXaxis = false;
        [SerializeField] Vector3 offset = Vector3.zero;



        SolverHandler _solverHandler;

        void OnEnable()
        {
            if (GetComponent<SolverHandler>() != null)
            {
                _solverHandler = GetComponent<SolverHandler>();
            }
            else
            {
                gameObject.AddComponent<SolverHandler>();
                _solverHandler = GetComponent<SolverHandler>();
            }


            _solverHandler.UpdateSolvers = true;
            // The delay is in seconds; every enable schedules another DisableSolver call.
            Invoke(nameof(DisableSolver), _activationDuratiom);
        }


        public void DisableSolver()
        {
            _solverHandler.UpdateSolvers = false;



            if (isResetRotationXaxis)
            {
                var rotation = transform.localRotation;
                rotation.x = 0;
                rotation.z = 0;
                transform.localRotation = rotation;
                transform.localPosition = transform.localPosition + offset;
            }

        }

    }
}
