// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.MixedRealityInteractionMapping: one input of a controller mapped to an action.
using System;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [Serializable]
    public class MixedRealityInteractionMapping
    {
        public MixedRealityInteractionMapping(uint id, string description, AxisType axisType, MixedRealityInputAction inputAction)
        {
            Id = id;
            Description = description;
            AxisType = axisType;
            MixedRealityInputAction = inputAction;
        }

        public uint Id { get; }

        public string Description { get; }

        public AxisType AxisType { get; }

        public MixedRealityInputAction MixedRealityInputAction { get; set; }
    }
}
