/*
 * Value record naming a component, its requested outline state and its layer.
 */
using UnityEngine;

namespace _Absorber.Core.Submodules.Primitives
{
    public record struct OutlineRendering
    {
        public Component Owner;
        public bool RequestedState;
        public OutlineRenderLayers Layer;
    }
}
