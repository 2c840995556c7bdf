/*
 * Drives the shared simulation scenario from menu UI and keeps a health-bar toggle in sync with
 * its render layer. Awake subscribes Play, Pause, Restart, Stop and the time setter to UI events,
 * plus a handler for layer changes, and OnDestroy removes the same subscriptions.
 * StartPauseSimulation reads the current play state from UI event metadata and sends a networked
 * Play or Pause event instead of calling the handlers itself. The handlers turn events into
 * scenario requests on the connection wrapper. The health toggle methods only ask the layer
 * manager to switch the layer, and the button's toggled state follows through the LayerChanged
 * callback.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Network;
using _Absorber.Core.Simulations.Data;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.Network.Render;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{
    public class SimulationControls : MonoBehaviour
    {
        /// <summary>
        /// Last time received through SetSimulationTime, stored as an (hours, minutes) pair;
        /// nothing in this class reads it back.
        /// </summary>
        public (int hours, int minutes) simulationTime;

        private const string HEALTH_LAYER = "device_health";
        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable healthBarToggle;

        private void Awake()
        {
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PlaySimulation, Play);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PauseSimulation, Pause);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.RestartSimulation, Restart);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.StopSimulation, Stop);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.SimulationTimeChange, SetSimulationTime);

            // The layer manager reports (layer name, on/off) pairs; the handler ignores every
            // layer except the health layer.
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.LayerChanged += Instance_LayerChanged;
        }

        private void OnDestroy()
        {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.PlaySimulation, Play);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.PauseSimulation, Pause);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.RestartSimulation, Restart);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.StopSimulation, Stop);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.SimulationTimeChange, SetSimulationTime);

            var layerManager = AbsorberNetworkSingleton<RenderLayerManager>.Instance;
            // Only the layer manager is null-checked here, because the networked singleton may
            // already be gone during teardown; the UI event handler is used without a check.
            if (layerManager != null)
                layerManager.LayerChanged -= Instance_LayerChanged;
        }

        //
        // UI Events
        //
        private void SetSimulationTime(AbsorberUIEventData e)
        {
            // Expects the data as a string of the form "hours:minutes", e.g. "14:05" gives (14,
            // 5). A value without a colon throws on parts[1], and non-numeric parts make int.Parse
            // throw.
            var parts = ((string)e.Data).Split(':');

            int hours = int.Parse(parts[0]);
            int minutes = int.Parse(parts[1]);

            simulationTime = (hours, minutes);
        }

        public void StartPauseSimulation()
        {
            // If no play state is recorded yet, control falls to the final else and the scenario
            // is started.
            if (AbsorberUIEventHandler.Instance.TryGetMetadata(EventUIType.ScenarioSimulateState, out var isPlaying))
            {
                // A recorded state that is not a bool sends nothing at all, unlike a missing
                // state, which sends Play.
                if (!(isPlaying.Data is bool playing))
                    return;

                // If its currently playing?
                if (!playing)
                {
                    // Play
                    AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.SendOutNetworkedEvent(EventUIType.PlaySimulation, true);
                }
                else
                {
                    // Pause
                    AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.SendOutNetworkedEvent(EventUIType.PauseSimulation, true);
                }
            }
            else
            {
                // Play
                AbsorberNetworkSingleton<AbsorberUINetworkEventRPC>.Instance.SendOutNetworkedEvent(EventUIType.PlaySimulation, true);
            }
        }

        /// <summary>
        /// This keeps the button's toggled look matching the layer even when the layer is switched
        /// elsewhere; the Toggle methods below depend on it, since they never set the button
        /// themselves.
        /// </summary>
        private void Instance_LayerChanged((string, bool) layerChange)
        {
            if (layerChange.Item1 == HEALTH_LAYER)
            {
                healthBarToggle.IsToggled = layerChange.Item2;
            }
        }

        public void ToggleOnHealthBars()
        {
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.SetLayerOn(HEALTH_LAYER);
        }

        public void ToggleOffHealthBars()
        {
            AbsorberNetworkSingleton<RenderLayerManager>.Instance.SetLayerOff(HEALTH_LAYER);
        }

        /// <summary>
        /// Data of any other type is ignored without error, and the same holds for the spawn and
        /// move handlers below.
        /// </summary>
        private void DespawnSimulationObject(AbsorberUIEventData e)
        {
            if (e.Data is SimulationDespawnObjectData dData)
            {
                MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                    .SendDespawnObjectRequest(dData.scenarioID, dData.entityID);
            }
        }

        private void SpawnSimulationObject(AbsorberUIEventData e)
        {
            if (e.Data is SimulationSpawnObjectData sData)
            {
                MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                    .SendSpawnObjectRequest(sData.location, sData.heading, sData.classType, sData.scenarioID, sData.entityID);
            }
        }

        private void MoveSimulationObject(AbsorberUIEventData e)
        {
            if (e.Data is SimulationMoveObjectData mData)
            {
                MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                    .SendMoveObjectRequest(mData.entityID, mData.location, mData.heading, mData.scenarioID);
            }
        }

        /// <summary>
        /// The event data is ignored and the request always targets scenario 0; Pause, Restart and
        /// Stop follow the same pattern.
        /// </summary>
        private void Play(AbsorberUIEventData e)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                .SendPlayScenarioRequest(scenarioId: 0);
        }

        private void Pause(AbsorberUIEventData e)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                .SendPauseScenarioRequest(scenarioId: 0);
        }

        private void Restart(AbsorberUIEventData e)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                .SendRestartScenarioRequest(scenarioId: 0);
        }

        private void Stop(AbsorberUIEventData e)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance
                .SendStopScenarioRequest(scenarioId: 0);
        }
    }
}
