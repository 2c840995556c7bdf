// Stand-in for VisionLib's per-anchor transform events (model tracking SDK): raised with each new pose of a named anchor; a tracker that never runs raises none.
using System;
using Visometry.VisionLib.SDK.Core.API.Native;

namespace Visometry.VisionLib.SDK.Core
{
    public class AnchorTransformEvents
    {
        public event Action<SimilarityTransform> OnUpdate;
    }
}
