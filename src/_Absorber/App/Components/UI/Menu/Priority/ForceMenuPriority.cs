/*
 * Sets the sibling SolverHandler's additional offset on start and on every enable, using Position
 * when set and otherwise the serialized menuPosition.
 */
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Priority
{
    [RequireComponent(typeof(SolverHandler))]
    public class ForceMenuPriority : MonoBehaviour
    {
        public Vector3? Position { get; set; }
        public Vector3 MenuPosition => menuPosition;
        
        [SerializeField]
        private Vector3 menuPosition;
        private SolverHandler _solverHandler;
        private void Awake()
        {
            TryGetComponent(out _solverHandler);
        }
        
        private void Start()
        {
            ForcePriority();
        }

        private void OnEnable()
        {
            ForcePriority();
        }

        public void ForcePriority()
        {
            // A change to Position only takes effect on the next call.
            _solverHandler.AdditionalOffset = Position ?? menuPosition;
        }
    }
}
