/*
 * Serializable bundle of the six MRTK bounds-control configuration objects; BoundingBoxControl
 * copies each one into the matching setting of a BoundsControl it creates.
 */
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using System;

namespace CalriNia.ARES.Systems.Tools.BoundingBoxWidget
{
    [Serializable]
    public class BoundingBoxConfiguration
    {
        public BoxDisplayConfiguration BoxDisplayConfiguration;
        public LinksConfiguration LinksConfiguration;
        public ProximityEffectConfiguration ProximityEffectConfiguration;
        public RotationHandlesConfiguration RotationHandlesConfiguration;
        public ScaleHandlesConfiguration ScaleHandlesConfiguration;
        public TranslationHandlesConfiguration TranslationHandlesConfiguration;
    }
}
