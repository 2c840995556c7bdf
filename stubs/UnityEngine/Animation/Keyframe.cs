// Stand-in for Unity's UnityEngine.Keyframe (animation module): a key of an AnimationCurve.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
            inWeight = 1f / 3f;
            outWeight = 1f / 3f;
            weightedMode = WeightedMode.None;
            tangentMode = 0;
        }

        public Keyframe(float time, float value, float inTangent, float outTangent, float inWeight, float outWeight)
            : this(time, value, inTangent, outTangent)
        {
            this.inWeight = inWeight;
            this.outWeight = outWeight;
            weightedMode = WeightedMode.Both;
        }

        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public float inWeight { get; set; }
        public float outWeight { get; set; }
        public WeightedMode weightedMode { get; set; }
        [Obsolete] public int tangentMode { get; set; }
    }

    public enum WeightedMode { None = 0, In = 1, Out = 2, Both = 3 }
}
