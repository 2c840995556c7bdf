/*
 * Hooks six handlers to UI toggle events on the AbsorberUIEventHandler singleton for this object's
 * whole lifetime. When an event arrives, the handler reads the IsToggled state of the matching
 * serialized Interactable at that moment and passes it to XRToolsInvoker or
 * PointerBehaviorControls. The event data argument is ignored, so the button's state, not the
 * event, decides between on and off.
 */
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Services.XRTools;
using _Absorber.Core.Singleton;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Settings_Menu
{
    /// <summary>
    /// Bridges settings UI toggle events to XR tool calls, reading each button's current toggle
    /// state.
    /// </summary>
    [RequireComponent(typeof(PointerBehaviorControls))]
    public class HelperSettings : MonoBehaviour
    {
        /// <summary>
        /// Assigned in the inspector; each button is read only by its own handler, so it must be
        /// set before that event fires.
        /// </summary>
        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable _profileButton;
        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable _handMeshButton;
        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable _handJointButton;

        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable _handRayButton;

        [SerializeField] private Microsoft.MixedReality.Toolkit.UI.Interactable _dialogButton;

        /// <summary>
        /// Subscribed in Awake and removed in OnDestroy, so toggles keep working while the object
        /// is disabled.
        /// </summary>
        void Awake()
        {
            // The same event type and handler pairs must be repeated in OnDestroy so each
            // subscription has a matching removal.
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.ProfilerToggle, ToggleProfiler);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.HandMeshToggle, ToggleHandMesh);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.HandRayToggle, ToggleHandRay);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.DialogToggle, ToggleDialog);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.SolversToggle, ToggleSolvers);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.HandJointToggle, ToggleHandJoints);
        }

        private void OnDestroy()
        {
            // Mirrors the Awake subscriptions one for one; adding a toggle means adding it in both
            // places.
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(
                EventUIType.ProfilerToggle, ToggleProfiler);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(
                EventUIType.HandMeshToggle, ToggleHandMesh);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(
                EventUIType.HandRayToggle, ToggleHandRay);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(
                EventUIType.DialogToggle, ToggleDialog);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(
                EventUIType.SolversToggle, ToggleSolvers);
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(
                EventUIType.HandJointToggle, ToggleHandJoints);
            
        }

        /// <summary>
        /// One button drives both diagnostics and the profiler, so they always switch together.
        /// </summary>
        private void ToggleProfiler(AbsorberUIEventData e)
        {
            // Both calls read the same IsToggled value, e.g. true turns diagnostics and the
            // profiler on together.
            XRToolsInvoker.ToggleDiagnostics(_profileButton.IsToggled);
            XRToolsInvoker.ToggleProfiler(_profileButton.IsToggled);
        }

        private void ToggleHandMesh(AbsorberUIEventData e)
        {
            // The state is read after the button has processed the press, so toggled true shows
            // the hand mesh and false hides it.
            XRToolsInvoker.ToggleHandMesh(_handMeshButton.IsToggled);
        }
        
        private void ToggleHandJoints(AbsorberUIEventData e)
        {
            // Works the same way as the hand mesh toggle, but for joint visualisation.
            XRToolsInvoker.ToggleHandJoint(_handJointButton.IsToggled);
        }

        private void ToggleHandRay(AbsorberUIEventData e)
        {
            // Needs the PointerBehaviorControls guaranteed by RequireComponent above.
            GetComponent<PointerBehaviorControls>().SetHandRayEnabled(_handRayButton.IsToggled);
        }

        private void ToggleDialog(AbsorberUIEventData e)
        {
        }

        private void ToggleSolvers(AbsorberUIEventData e)
        {
        }
    }
}
