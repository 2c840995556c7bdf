// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityCursor: the cursor of a pointer.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityCursor
    {
        IMixedRealityPointer Pointer { get; set; }

        Vector3 Position { get; }

        Quaternion Rotation { get; }

        Vector3 LocalScale { get; }

        bool IsVisible { get; }

        GameObject GameObjectReference { get; }

        void SetVisibility(bool visible);
    }
}
