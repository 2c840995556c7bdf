// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityGestureMapping: one gesture and the action it raises.
using System;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [Serializable]
    public struct MixedRealityGestureMapping
    {
        public MixedRealityGestureMapping(string description, GestureInputType gestureType, MixedRealityInputAction action)
        {
            this.description = description;
            this.gestureType = gestureType;
            this.action = action;
        }

        private string description;
        private GestureInputType gestureType;
        private MixedRealityInputAction action;

        public string Description => description;

        public GestureInputType GestureType => gestureType;

        public MixedRealityInputAction Action
        {
            get => action;
            internal set => action = value;
        }
    }
}
