// Stand-in for Unity's UnityEngine.AnimationEvent (animation module): a named call at a time of a clip.
using System;

namespace UnityEngine
{
    [Serializable]
    public sealed class AnimationEvent
    {
        public AnimationEvent() { }

        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; } = "";
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        /// <summary>
        /// These are fixed values here, whereas Unity reports which system fired the event and its
        /// state.
        /// </summary>
        public bool isFiredByLegacy => false;
        public bool isFiredByAnimator => false;
        public AnimationState animationState => null;
        public AnimatorStateInfo animatorStateInfo => default;
        public AnimatorClipInfo animatorClipInfo => default;
    }
}
