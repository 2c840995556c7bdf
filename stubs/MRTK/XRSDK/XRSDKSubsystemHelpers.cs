// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.XRSDK.XRSDKSubsystemHelpers: the active XR loader's subsystems.
using UnityEngine.XR;
using UnityEngine.XR.Management;

namespace Microsoft.MixedReality.Toolkit.XRSDK
{
    public static class XRSDKSubsystemHelpers
    {
        public static XRDisplaySubsystem DisplaySubsystem => XRGeneralSettings.Instance?.Manager?.activeLoader?.GetLoadedSubsystem<XRDisplaySubsystem>();

        public static XRMeshSubsystem MeshSubsystem => XRGeneralSettings.Instance?.Manager?.activeLoader?.GetLoadedSubsystem<XRMeshSubsystem>();
    }
}
