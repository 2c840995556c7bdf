// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.PointerUtils: pointer behaviour settings per pointer type and hand.
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public static class PointerUtils
    {
        private static readonly Dictionary<(Type, Handedness), PointerBehavior> behaviors = new Dictionary<(Type, Handedness), PointerBehavior>();

        /// <summary>
        /// Settings go only into this static table, which no pointer reads, so they change nothing
        /// at run time; in MRTK the behaviour is passed to the focus provider's pointer preferences
        /// and turns pointers on or off.
        /// </summary>
        public static void SetPointerBehavior<T>(PointerBehavior pointerBehavior, Handedness handedness = Handedness.Any) where T : class, IMixedRealityPointer
        {
            foreach (Handedness hand in new[] { Handedness.Left, Handedness.Right, Handedness.Other })
            {
                if ((handedness & hand) != 0)
                {
                    behaviors[(typeof(T), hand)] = pointerBehavior;
                }
            }
        }

        public static PointerBehavior GetPointerBehavior<T>(Handedness handedness) where T : class, IMixedRealityPointer
        {
            return behaviors.TryGetValue((typeof(T), handedness), out PointerBehavior behavior) ? behavior : PointerBehavior.Default;
        }

        public static void SetHandPokePointerBehavior(PointerBehavior pointerBehavior, Handedness handedness = Handedness.Any)
            => SetPointerBehavior<PokePointer>(pointerBehavior, handedness);

        public static void SetHandGrabPointerBehavior(PointerBehavior pointerBehavior, Handedness handedness = Handedness.Any)
            => SetPointerBehavior<SpherePointer>(pointerBehavior, handedness);

        public static void SetHandRayPointerBehavior(PointerBehavior pointerBehavior, Handedness handedness = Handedness.Any)
            => SetPointerBehavior<ShellHandRayPointer>(pointerBehavior, handedness);
    }
}
