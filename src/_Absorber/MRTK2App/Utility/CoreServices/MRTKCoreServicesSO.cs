/*
 * Connects app-wide XR tool toggle events to MRTK settings from a ScriptableObject asset. Handlers
 * are attached while the asset is enabled and detached when it is disabled. Each handler returns
 * early when the toolkit is not initialized. The hand mesh and hand joint handlers then write the
 * new flag into the running input system's hand tracking profile.
 */
using _Absorber.Core.Services.XRTools;
using MRTKUtilities = Microsoft.MixedReality.Toolkit.Utilities;
using Sirenix.OdinInspector;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.SpatialAwareness;
using UnityEngine;

namespace _Absorber.MRTK2App.Utility.CoreServices
{
    [CreateAssetMenu(fileName = "MRTKCoreServices", menuName = "ScriptableObjects/MRTK/CoreServices")]
    public class MRTKCoreServicesSO : SerializedScriptableObject
    {
        /// <summary>
        /// The events are static, so they hold a reference to this asset until OnDisable removes
        /// the handlers.
        /// </summary>
        private void OnEnable()
        {
            XRToolsInvoker.DiagnosticsToggled += DiagnosticsToggled;
            XRToolsInvoker.ProfilerToggled += ProfilerToggled;
            XRToolsInvoker.HandJointVisualsToggled += HandJointVisualsToggled;
            XRToolsInvoker.HandMeshVisualsToggled += HandMeshVisualsToggled;
        }

        private void OnDisable()
        {
            XRToolsInvoker.DiagnosticsToggled -= DiagnosticsToggled;
            XRToolsInvoker.ProfilerToggled -= ProfilerToggled;
            XRToolsInvoker.HandJointVisualsToggled -= HandJointVisualsToggled;
            XRToolsInvoker.HandMeshVisualsToggled -= HandMeshVisualsToggled;
        }

        private void HandMeshVisualsToggled(bool state)
        {
            if (GuardMRTKInitialized())
                return;

            // Edits the hand tracking profile held by the running input system rather than a copy
            // stored in this asset.
            global::Microsoft.MixedReality.Toolkit.CoreServices.InputSystem.InputSystemProfile.HandTrackingProfile.EnableHandMeshVisualization = state;
        }

        private void HandJointVisualsToggled(bool state)
        {
            if (GuardMRTKInitialized())
                return;

            global::Microsoft.MixedReality.Toolkit.CoreServices.InputSystem.InputSystemProfile.HandTrackingProfile.EnableHandJointVisualization = state;
        }

        private void ProfilerToggled(bool state)
        {
            if (GuardMRTKInitialized())
                return;
        }

        private void DiagnosticsToggled(bool state)
        {
            if (GuardMRTKInitialized())
                return;
        }

        /// <summary>
        /// Returns true when the toolkit is not initialized, which tells the caller to skip its
        /// work.
        /// </summary>
        private bool GuardMRTKInitialized()
        {
            return !MixedRealityToolkit.IsInitialized;
        }
    }
}
