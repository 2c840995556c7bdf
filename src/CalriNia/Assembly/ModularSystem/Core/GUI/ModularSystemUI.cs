/*
 * Connects the step-creation buttons of a panel to a step spawner and keeps their enabled state in
 * line with spawning availability. Awake registers each button's click to one spawner creation
 * method, then subscribes to the spawner's availability event and to the app-mode switch. A mode
 * switch disables every button, while an availability change enables or disables all of them
 * together. The kinematic-interaction button is enabled only when the current assembly data also
 * reports kinematic objects.
 */
using System.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Assembly.ModularSystem.Core.GUI
{
    public class ModularSystemUI : MonoBehaviour
    {
        [SerializeField] private ModularSystemStepSpawner _modularSystemStepSpawner;

        [Header("Buttons")]
        [SerializeField] private Interactable _snapButton = default;
        [SerializeField] private Interactable _visualCheckButton = default;
        [SerializeField] private Interactable _scanButton = default;
        [SerializeField] private Interactable wipeButton = default;
        [SerializeField] private Interactable _addMediaButton = default;
        [SerializeField] private Interactable _kinematicInteractionButton;

        /// <summary>
        /// The property pattern yields false when no assembly data is loaded, so the kinematic
        /// button stays disabled in that case.
        /// </summary>
        private static bool HasKinematicObjects => AppManager.CurrentAssemblyData is { HasKinematicObjects: true };

        internal void Awake()
        {
            _snapButton.OnClick.AddListener(_modularSystemStepSpawner.CreateNewSnapObject);
            _visualCheckButton.OnClick.AddListener(_modularSystemStepSpawner.CreateNewVisualCheckObject);
            _scanButton.OnClick.AddListener(_modularSystemStepSpawner.CreateNewScannableCodeObject);
            wipeButton.OnClick.AddListener(_modularSystemStepSpawner.CreateNewWipeObject);
            _addMediaButton.OnClick.AddListener(_modularSystemStepSpawner.CreateNewMediaObjectAsync);
            _kinematicInteractionButton.OnClick.AddListener(_modularSystemStepSpawner.CreateNewKinematicInteractionObjectAsync);
            
            _modularSystemStepSpawner.SpawningAvailabilityChanged += SetButtonsInteractivityAsync;
            AppManager.AppModeSwitched += AppManager_AppModeSwitched;
        }

        private void AppManager_AppModeSwitched(object sender, AppMode e) => SetButtonsInteractivityAsync(newState: false);

        private async void SetButtonsInteractivityAsync(bool newState)
        {
            // Yielding first moves the state change out of the raising event handler into a later
            // continuation, so the buttons are updated after the caller has returned.
            await Task.Yield();
            _scanButton.IsEnabled = newState;
            _snapButton.IsEnabled = newState;
            _visualCheckButton.IsEnabled = newState;
            wipeButton.IsEnabled = newState;
            _addMediaButton.IsEnabled = newState;
            _kinematicInteractionButton.IsEnabled = HasKinematicObjects && newState;
        }
    }
}
