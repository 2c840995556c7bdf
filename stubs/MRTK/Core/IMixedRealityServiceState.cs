// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityServiceState: whether a service is initialized/enabled.
namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityServiceState
    {
        bool IsInitialized { get; }

        bool IsEnabled { get; }

        bool IsMarkedDestroyed { get; }
    }
}
