// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityDataProvider: a provider owned by a core system.
namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityDataProvider : IMixedRealityService
    {
    }
}
