using UnityEngine;

namespace _Absorber.App.BasePlate
{
    /// <summary>
    /// One side piece of the base plate dress; marks where that side's tool box sits.
    /// </summary>
    public class BaseDressSidePositionManager : MonoBehaviour
    {
        [SerializeField] private Transform toolBoxPosition;

        public Transform ToolBoxPosition => toolBoxPosition;
    }
}
