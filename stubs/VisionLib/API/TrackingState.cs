// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.TrackingState (model tracking SDK): the per-anchor tracking states the tracker reports.
using System;

namespace Visometry.VisionLib.SDK.Core.API
{
    [Serializable]
    public class TrackingState
    {
        [Serializable]
        public class Anchor
        {
            public string name;
            /// <summary>"tracked", "critical" or "lost".</summary>
            public string state;
            public float quality;
            public string _AutoInitSetupState;
        }

        public Anchor[] objects = Array.Empty<Anchor>();
    }
}
