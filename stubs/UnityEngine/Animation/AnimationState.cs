// Stand-in for Unity's UnityEngine.AnimationState (legacy animation module): one clip's playback settings.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal float StartedAt;

        internal AnimationState(AnimationClip clip, string name)
        {
            this.clip = clip;
            this.name = name;
            wrapMode = clip != null ? clip.wrapMode : WrapMode.Default;
        }

        /// <summary>Unity's TrackedReference test: an existing state is true.</summary>
        public static implicit operator bool(AnimationState state) => !ReferenceEquals(state, null);

        public AnimationClip clip { get; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float time { get; set; }
        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
        public float speed { get; set; } = 1f;
        public float normalizedSpeed { get => length > 0 ? speed / length : 0; set => speed = value * length; }
        public float length => clip != null ? clip.length : 0f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }
    }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
}
