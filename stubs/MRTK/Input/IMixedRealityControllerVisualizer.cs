// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityControllerVisualizer: the visual of a controller.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityControllerVisualizer
    {
        GameObject GameObjectProxy { get; }

        IMixedRealityController Controller { get; set; }
    }
}
