// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityBaseInputHandler: base of the input handlers.
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityBaseInputHandler : IEventSystemHandler
    {
    }
}
