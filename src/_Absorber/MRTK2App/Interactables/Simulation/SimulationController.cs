/*
 * Drives the simulation playback buttons. Clicks send play, pause, stop or restart requests
 * through ConnectionUnityWrapper and record the play mode on SimulationNetworkManager, while
 * play-mode changes from the network flow back into the button states. Buttons start disabled in
 * Awake and are then enabled or disabled by the AllModulesDeactivated UI event, which is
 * subscribed only when every activation flag is also set globally. AwakeAsync waits for the
 * network manager to spawn before syncing the play-pause toggle and subscribing PlayModeChanged,
 * which OnDestroy removes. The toggle's OnButtonClick is raised by this code as well as by clicks,
 * and OnTogglePlayPause ignores values equal to IsPlaying.
 */
using System;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Singleton;
using _Absorber.Core.Submodules.Primitives;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.Network.Menus.Simulation;
using _Absorber.Infrastructure.Visual.Abstractions;
using _Absorber.MRTK2App.Utility.AbstractionLinks;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;

namespace _Absorber.MRTK2App.Interactables.Simulation
{
    /// <summary>
    /// Controls the simulation playback buttons in the UI.
    /// </summary>
    [AbsLog("")]
    public class SimulationController : MonoBehaviour
    {
        /// <summary>
        /// No click handler is attached to this button. It is enabled and disabled here, and
        /// clicked back to untoggled whenever the buttons are disabled or the component is
        /// disabled.
        /// </summary>
        [SerializeField]
        private InterfaceReference<IGenericButton> foldoutButton = null;

        /// <summary>
        /// A toggle whose OnButtonClick is raised both by user clicks and by this code to match the
        /// network's play mode. OnTogglePlayPause tells the two apart by comparing with IsPlaying.
        /// </summary>
        [SerializeField]
        private InterfaceReference<IGenericButton> playPauseButton = null;
        /// <summary>
        /// Shown only while not playing, with the pause button shown only while playing.
        /// ToggleButtons keeps the two opposite.
        /// </summary>
        [SerializeField]
        private InterfaceReference<IGenericButton> playButton = null;
        [SerializeField]
        private InterfaceReference<IGenericButton> pauseButton = null;
        [SerializeField]
        private InterfaceReference<IGenericButton> stopButton = null;
        [SerializeField]
        private InterfaceReference<IGenericButton> resetPanicButton = null;

        [SerializeField]
        private InterfaceReference<IGenericButton> restartButton = null;


        [SerializeField]
        private GameObject foldoutGroupObject;

        /// <summary>
        /// Every flag set here must also be set in the application's module flags for the UI event
        /// subscription to happen.
        /// </summary>
        [SerializeField]
        private ModuleFlags activationFlags = ModuleFlags.SimulationModule;

        /// <summary>
        /// Holds the OnEnable result so OnDisable unsubscribes exactly when OnEnable subscribed,
        /// even if the global flags change in between.
        /// </summary>
        private bool _moduleFlagOn = false;

        private void Awake()
        {
            // Buttons stay disabled until the UI event carries true. AwakeAsync only syncs with
            // the network and enables nothing.
            DisableButtons();
            AwakeAsync().Forget();
        }

        private bool CheckFlags()
        {
            var globalFlags = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.GetModuleFlags();
            // Masking keeps only the activation bits that are also set globally, and equality
            // means none was missing. With SimulationModule required and the global flags holding
            // SimulationModule plus others, the mask yields SimulationModule and the result is
            // true. If SimulationModule is absent globally, the mask differs and the result is
            // false. With no activation flags set, the check always passes.
            var result = activationFlags == (activationFlags & globalFlags);
            return result;
        }


        private void OnSimulationStateChanged(AbsorberUIEventData eventData)
        {
            var data = eventData.Data;
            // Anything other than a boxed true, including null data or a non-bool payload,
            // disables the buttons.
            if (data is bool isActive && isActive)
            {
                EnableButtons();
            }
            else
            {
                DisableButtons();
            }
        }

        private void EnableButtons()
        {
            if (foldoutButton != null)
            {
                foldoutButton?.Value.Enable();
            }
            
            if (playPauseButton != null && playPauseButton is { } playPause)
            {
                playPause?.Value.Enable();
                // After enabling, the play and pause visibility and the toggle are synced to the
                // network's current mode. This step is skipped while the manager doesn't exist
                // yet; the toggle is then synced later by AwakeAsync and by play-mode changes.
                if (AbsorberNetworkSingleton<SimulationNetworkManager>.Instance != null)
                {
                    ToggleButtons(AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying);
                }
            }

            if (playButton != null && playButton is { } play)
            {
                play?.Value.Enable();
            }

            if (pauseButton != null && pauseButton is { } pause)
            {
                pause?.Value.Enable();
            }

            if (stopButton != null && stopButton is { } stop)
            {
                stop?.Value.Enable();
            }


            if (restartButton != null && restartButton is { } restart)
            {
                restart?.Value.Enable();
            }
        }

        private void DisableButtons()
        {
            if (foldoutButton != null)
            {
                // A toggled foldout is clicked rather than only disabled, so it ends untoggled
                // through its own click handling before being greyed out.
                if (foldoutButton.Value is MrtkCheckboxButtonLink link && link.IsToggled)
                {
                    link.TriggerClick();
                }


                foldoutButton?.Value.Disable();
            }
            
            if (playPauseButton != null && playPauseButton is { } playPause)
            {
                playPause?.Value.Disable();
            }

            if (playButton != null && playButton is { } play)
            {
                play?.Value.Disable();
            }

            if (pauseButton != null && pauseButton is { } pause)
            {
                pause?.Value.Disable();
            }

            if (stopButton != null && stopButton is { } stop)
            {
                stop?.Value.Disable();
            }

            if (restartButton != null && restartButton is { } restart)
            {
                restart?.Value.Disable();
            }
            
            // The group is hidden as well, so it isn't left open while its buttons are disabled.
            if (foldoutGroupObject!=null)
            {
                foldoutGroupObject.SetActive(false);
            }
        }

        /// <summary>
        /// Handlers are added on each enable and removed in OnDisable, so repeated enable and
        /// disable cycles don't stack duplicate subscriptions.
        /// </summary>
        private void OnEnable()
        {
            // Subscribe to relevant button events

            if (playPauseButton != null && playPauseButton is { } playPause)
            {
                var button = playPause.Value;
                button.OnButtonClick += OnTogglePlayPause;
                if (AbsorberNetworkSingleton<SimulationNetworkManager>.Instance != null)
                {
                    // This sync raises the toggle's OnButtonClick right after OnTogglePlayPause
                    // was added. That handler returns early because the value matches IsPlaying.
                    ToggleButtons(AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying);
                }

            }

            if (playButton != null && playButton is { } play)
            {
                var button = play.Value;
                button.OnButtonClick += OnPlay;
            }

            if (pauseButton != null && pauseButton is { } pause)
            {
                var button = pause.Value;
                button.OnButtonClick += OnPause;
            }

            if (stopButton != null && stopButton is { } stop)
            {
                var button = stop.Value;
                button.OnButtonClick += OnStop;
            }


            if (resetPanicButton != null && resetPanicButton is { } resetPanic)
            {
                var button = resetPanic.Value;
                button.OnButtonClick += OnResetPanic;
            }


            if (restartButton != null && restartButton is { } restart)
            {
                var button = restart.Value;
                button.OnButtonClick += OnRestart;
            }

            // Flags are read only at enable time. A later change to the global flags takes effect
            // on the next enable.
            _moduleFlagOn = CheckFlags();
            if (_moduleFlagOn)
            {
                // Only this event is listened to. Its bool payload chooses between EnableButtons
                // and DisableButtons.
                MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.SubscribeToEvent(EventUIType.AllModulesDeactivated,
                    OnSimulationStateChanged);
            }
        }


        private void OnDisable()
        {
            // Unsubscribe from relevant button events
            if (foldoutButton != null && foldoutButton?.Value is MrtkCheckboxButtonLink link)
            {
                if (link != null && link.IsToggled)
                {
                    link.TriggerClick();
                }
            }

            if (foldoutGroupObject != null)
            {
                foldoutGroupObject.SetActive(false);
            }

            if (playPauseButton != null && playPauseButton is { } playPause)
            {
                var button = playPause.Value;
                button.OnButtonClick -= OnTogglePlayPause;
            }

            if (playButton != null && playButton is { } play)
            {
                var button = play.Value;
                button.OnButtonClick -= OnPlay;
            }

            if (pauseButton != null && pauseButton is { } pause)
            {
                var button = pause.Value;
                button.OnButtonClick -= OnPause;
            }

            if (stopButton != null && stopButton is { } stop)
            {
                var button = stop.Value;
                button.OnButtonClick -= OnStop;
            }


            if (resetPanicButton != null && resetPanicButton is { } resetPanic)
            {
                var button = resetPanic.Value;
                button.OnButtonClick -= OnResetPanic;
            }

            if (restartButton != null && restartButton is { } restart)
            {
                var button = restart.Value;
                button.OnButtonClick -= OnRestart;
            }

            // Uses the stored result, not a fresh CheckFlags, so the unsubscribe mirrors the
            // subscribe in OnEnable.
            if (_moduleFlagOn)
            {
                MonoBehaviourSingleton<AbsorberUIEventHandler>.Instance.UnsubscribeToEvent(EventUIType.AllModulesDeactivated,
                    OnSimulationStateChanged);
            }
           
        }


        private async UniTaskVoid AwakeAsync()
        {
            // Checks every frame until the network manager exists and is spawned, so IsPlaying is
            // never read before that.
            await UniTask.WaitUntil(() => AbsorberNetworkSingleton<SimulationNetworkManager>.Instance != null && AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsSpawned);
            // Unity makes a destroyed component compare equal to null. If the object was destroyed
            // while waiting, nothing is synced and PlayModeChanged is never subscribed.
            if (this == null) return;
            
            if (playPauseButton != null)
            {
                playPauseButton.Value.IsToggled = AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying;
                // When OnTogglePlayPause is subscribed, raising the event here also runs it, which
                // sends nothing, as the value is the network's current state.
                playPauseButton.Value.OnButtonClick?.Invoke(AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.IsPlaying);
            }

           
            // Subscribed only after spawn, and removed again in OnDestroy.
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.PlayModeChanged += OnPlayModeChanged;
        }

        private void OnDestroy()
        {
            // The null check lets teardown run when the network manager is gone first.
            if (AbsorberNetworkSingleton<SimulationNetworkManager>.Instance != null)
            {
                AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.PlayModeChanged -= OnPlayModeChanged;
            }
        }

        private void OnPlayModeChanged(bool isPlaying)
        {
            if (playPauseButton != null && playPauseButton is { } playPause)
            {
                playPause.Value.IsToggled = isPlaying;
                playPause.Value.OnButtonClick?.Invoke(isPlaying);
            }
            // Besides the toggle, the play and pause buttons are switched to match the new mode.
            ToggleButtons(isPlaying);
            
        }

        private void OnTogglePlayPause(bool isToggled)
        {
            // The toggle raised again with the play mode the network already holds (a change from
            // the network, or the buttons synced to it) sends nothing, so it is not echoed back.
            if (isToggled == AbsorberNetworkSingleton<SimulationNetworkManager>.Instance?.IsPlaying)
                return;

            // True sends a play request and false a pause request, then the new mode is recorded
            // on the network manager.
            if (isToggled)
            {
                MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendPlayScenarioRequest(0);
            }
            else
            {
                MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendPauseScenarioRequest(0);
            }

            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(isToggled);
        }
        
        private void OnPlay(bool isToggled)
        {
            // isToggled is not read, so this always plays.
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendPlayScenarioRequest(0);
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(true);
            // Hides play, shows pause and turns the toggle on.
            ToggleButtons(true);
        }

        private void OnPause(bool isToggled)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendPauseScenarioRequest(0);
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(false);
            ToggleButtons(false);
        }

        /// <summary>
        /// With active true, the play button is hidden, the pause button is shown and the toggle is
        /// set on. With false, the reverse happens.
        /// </summary>
        private void ToggleButtons(bool active)
        {
            if (playButton != null)
            {
                playButton?.Value.GameObject.SetActive(!active);
            }

            if (pauseButton != null)
            {
                pauseButton?.Value.GameObject.SetActive(active);
            }

            // Without a play-pause toggle there is nothing to set or raise.
            if (playPauseButton == null) return;

            playPauseButton.Value.IsToggled = active;
            // When subscribed, OnTogglePlayPause receives this and sends a request only if active
            // differs from IsPlaying at that moment.
            playPauseButton.Value.OnButtonClick?.Invoke(active);
        }

        private void OnStop(bool isToggled)
        {
            // Fire-and-forget, so the click handler returns before the second stop request is
            // sent.
            OnStopAsync(isToggled).Forget();


        }

        private async UniTaskVoid OnStopAsync(bool isToggled)
        {
            // Play mode is not set here. ToggleButtons(false) raises the toggle event, so if
            // IsPlaying is still true, OnTogglePlayPause sends a pause request and sets the play
            // mode to false.
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendStopScenarioRequest(0);
            ToggleButtons(false);
            // The stop request is sent again one frame after the first.
            await UniTask.DelayFrame(1);
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendStopScenarioRequest(0);

        }

        private void OnResetPanic(bool isToggled)
        {
        }

        private void OnRestart(bool isToggled)
        {

            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRestartScenarioRequest(0);
            // After a restart the simulation is marked as playing, with the same button state as
            // OnPlay.
            AbsorberNetworkSingleton<SimulationNetworkManager>.Instance.SetPlayMode(true);
            ToggleButtons(true);


        }
    }
}
