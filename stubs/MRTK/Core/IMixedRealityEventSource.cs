// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.IMixedRealityEventSource: something that raises toolkit events.
using System.Collections;

namespace Microsoft.MixedReality.Toolkit
{
    public interface IMixedRealityEventSource : IEqualityComparer
    {
        uint SourceId { get; }

        string SourceName { get; }
    }
}
