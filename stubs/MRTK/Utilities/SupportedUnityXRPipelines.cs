// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.SupportedUnityXRPipelines: XR pipelines a provider supports.
using System;

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    [Flags]
    public enum SupportedUnityXRPipelines
    {
        LegacyXR = 1 << 0,
        XRSDK = 1 << 1,
    }
}
