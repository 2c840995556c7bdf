/*
 * Mirrors the simulation toggle onto a menu button: while the component is enabled it listens for
 * SimulationToggled and enables or disables the button to match.
 */
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Core.Singleton;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.MRTK2App.Utility { 

    [AbsLog]
    public class SimulationStateHandler : MonoBehaviour
    {
        [SerializeField] private InterfaceReference<IGenericButton> simulationMenuButton;

        private void OnEnable()
        {
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.SimulationToggled, OnSimulationStateChanged);
        }

        private void OnDisable()
        {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.SimulationToggled,
            OnSimulationStateChanged);
        }

        private void OnSimulationStateChanged(AbsorberUIEventData eventData)
        {
            // Any payload other than a bool true, including null or a non-bool, disables the
            // button.
            if (eventData.Data is bool isEnabled && isEnabled)
                simulationMenuButton.Value.Enable();
            else
                simulationMenuButton.Value.Disable();
        }
    }
}
