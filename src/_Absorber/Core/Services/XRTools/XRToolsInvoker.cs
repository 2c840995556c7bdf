using System;

namespace _Absorber.Core.Services.XRTools
{
    /// <summary>
    /// Static switchboard for the XR helper tools: the settings menu and the scene manager call
    /// the Toggle methods, and whatever XR toolkit is loaded listens to the matching events.
    /// </summary>
    public static class XRToolsInvoker
    {
        public static event Action<bool> DiagnosticsToggled;
        public static event Action<bool> ProfilerToggled;
        public static event Action<bool> HandJointVisualsToggled;
        public static event Action<bool> HandMeshVisualsToggled;

        public static void ToggleDiagnostics(bool state) => DiagnosticsToggled?.Invoke(state);

        public static void ToggleProfiler(bool state) => ProfilerToggled?.Invoke(state);

        public static void ToggleHandJoint(bool state) => HandJointVisualsToggled?.Invoke(state);

        public static void ToggleHandMesh(bool state) => HandMeshVisualsToggled?.Invoke(state);
    }
}
