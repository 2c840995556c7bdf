// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.IMixedRealityPointer: a pointer (ray, poke, grab, gaze) of an input source.
using System.Collections;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public interface IMixedRealityPointer : IEqualityComparer
    {
        IMixedRealityController Controller { get; set; }

        uint PointerId { get; }

        string PointerName { get; set; }

        IMixedRealityInputSource InputSourceParent { get; }

        IMixedRealityCursor BaseCursor { get; set; }

        bool IsInteractionEnabled { get; }

        bool IsActive { get; set; }

        bool IsFocusLocked { get; set; }

        IPointerResult Result { get; set; }

        Vector3 Position { get; }

        Quaternion Rotation { get; }

        void Reset();
    }
}
