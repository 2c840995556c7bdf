using Cysharp.Threading.Tasks;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using UnityEngine;
using Cysharp.Threading.Tasks.Linq;
using UnityEngine.Pool;

namespace _Absorber.App.Components.UI.Menu.Telemetry
{
    public class BasicTelemetryMenu : TelemetryMenu
    {
        #region Unity Logic
        [SerializeField] private GameObject[] telemetryElements;
        [SerializeField] private UnityDevice owner;
        /// <summary>
        /// Overwrites the serialized owner with the nearest parent device; stays null if there is
        /// none.
        /// </summary>
        private void Awake()
        {
            owner = GetComponentInParent<UnityDevice>();
        }
        #endregion

        protected override void SetMenuState(bool state)
        {
            foreach (GameObject element in telemetryElements)
            {
                element.SetActive(state);
            }
        }

        /// <summary>
        /// Stops a pending hover coroutine and cancels a pending hide during manipulation.
        /// </summary>
        public void OnStartManipulation()
        {
            if(activeHover != null)
                StopCoroutine(activeHover);
            CancelPendingHide();
        }
        
        public void OnEndManipulation()
        {
            // Starts the same delayed hide as a hover end; it replaces a pending one, and a later
            // show cancels it.
            HoverEnded();
        }
    }
}
