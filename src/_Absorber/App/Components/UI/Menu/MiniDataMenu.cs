/*
 * Shows a small panel with a device's ID and name while it is hovered or manipulated, and moves
 * the panel to the solver's target at that moment. Start caches the SolverHandler, the owning
 * UnityDevice and the nearest parent AbsorberEventHandler. It then subscribes to PipIn and PipOut
 * so that the solver override switches between the inherited PipTransform and RenderTransform.
 * OnDestroy removes those same delegate instances from that handler.
 */
using System;
using _Absorber.App.Components.Generic.Telemetry;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.UI.Menu
{
    /// <summary>
    /// Fairly old component that is used to display some basic stats about the menu. Worth depricating.
    /// </summary>
    [Obsolete]
    public class MiniDataMenu : GenericTelemetryMenu
    {
        [SerializeField]
        private GameObject _content;

        [SerializeField]
        private TMP_Text _id;

        [SerializeField]
        private TMP_Text                               _bateryStatus;
        /// <summary>
        /// Positions this menu; its TransformOverride is swapped by the PiP events and its
        /// TransformTarget gives the snap position on hover.
        /// </summary>
        private   Microsoft.MixedReality.Toolkit.Utilities.Solvers.SolverHandler _solverHandler;
        /// <summary>
        /// Parent device whose ID and name fill the label; it must exist in the parents before any
        /// hover or manipulation call.
        /// </summary>
        private   UnityDevice                          _owner;
        private   UnityAction<AbsorberEventData>       _onPipIn;
        private   UnityAction<AbsorberEventData>       _onPipOut;
        private   AbsorberEventHandler                 _eventHandler;

        public override void HoverEnded(AbsorberEventData eventData)
        {
            _content.SetActive(false);
        }


        public override void HoverStart(AbsorberEventData eventData)
        {
            _content.SetActive(true);
            // Label format is ID, a spaced colon, then name, so an ID of 7 and a name of Drone
            // read as "7 : Drone".
            _id.text       = _owner.DeviceId + " : " + _owner.DeviceName;

            // Jumps straight to where the solver is aiming, so the panel appears at its target
            // without waiting for the solver to move it.
            transform.position = _solverHandler.TransformTarget.position;
        }

        public void ManipulationStart(AbsorberEventData eventData)
        {
            _content.SetActive(true);
            _id.text       = _owner.DeviceId + " : " + _owner.DeviceName;
            transform.position = _solverHandler.TransformTarget.position;
        }

        private void Start()
        {
            _solverHandler = GetComponent<Microsoft.MixedReality.Toolkit.Utilities.Solvers.SolverHandler>();
            _owner         = GetComponentInParent<UnityDevice>();
            // The lambdas are kept in fields so OnDestroy can pass the same delegate instances to
            // unsubscribe; a new lambda there would not match the registered one.
            _onPipIn       = a => SetSolvers(PipTransform);
            _onPipOut      = a => SetSolvers(RenderTransform);

            // Looks up the nearest handler in the parents; it must already exist in Start.
            _eventHandler = GetComponentInParent<AbsorberEventHandler>();
            _eventHandler
               .SubscribeToEvent(EventType.PipIn, _onPipIn);

            _eventHandler
               .SubscribeToEvent(EventType.PipOut, _onPipOut);
        }

        private void OnDestroy()
        {
           // Uses the handler subscribed to in Start, even if the menu was reparented since.
           if (_eventHandler == null)
               return;

           _eventHandler
               .UnsubscribeToEvent(EventType.PipIn, _onPipIn);

            _eventHandler
               .UnsubscribeToEvent(EventType.PipOut, _onPipOut);
        }

        /// <summary>
        /// The parameter hides Component.transform; only the solver's override target changes, not
        /// this object's own transform.
        /// </summary>
        private void SetSolvers(Transform transform)
        {
            _solverHandler.TransformOverride = transform;
        }
    }
}
