// Stand-in for Unity's UnityEngine.Animations.ConstraintSource (animation module): a source transform and its weight.
using System;

namespace UnityEngine.Animations
{
    [Serializable]
    public struct ConstraintSource
    {
        public Transform sourceTransform { get; set; }
        public float weight { get; set; }
    }
}
