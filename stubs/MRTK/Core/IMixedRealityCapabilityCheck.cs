// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityCapabilityCheck: asks a provider for a capability.
namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityCapabilityCheck
    {
        bool CheckCapability(MixedRealityCapability capability);
    }
}
