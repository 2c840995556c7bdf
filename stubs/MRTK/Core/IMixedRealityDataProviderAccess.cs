// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityDataProviderAccess: lookup of a system's data providers.
using System.Collections.Generic;

namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityDataProviderAccess
    {
        IReadOnlyList<IMixedRealityDataProvider> GetDataProviders();

        IReadOnlyList<T> GetDataProviders<T>() where T : IMixedRealityDataProvider;

        IMixedRealityDataProvider GetDataProvider(string name);

        T GetDataProvider<T>(string name = null) where T : IMixedRealityDataProvider;
    }
}
