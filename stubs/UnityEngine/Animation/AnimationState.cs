// Stand-in for Unity's UnityEngine.AnimationState (legacy animation module): one clip's playback settings; its time runs on with the
// frame loop while it is enabled.
namespace UnityEngine
{
    public sealed class AnimationState
    {
        float m_StartedAt;
        float m_Time;
        bool m_Enabled;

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
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Time = time;
                m_Enabled = value;
                m_StartedAt = Time.time;
            }
        }

        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float time
        {
            // While enabled, time grows without bound and is never wrapped, clamped or stopped at
            // the clip's end, as Unity does according to the wrap mode.
            get => m_Enabled ? m_Time + (Time.time - m_StartedAt) * speed : m_Time;
            set { m_Time = value; m_StartedAt = Time.time; }
        }

        public float normalizedTime { get => length > 0 ? time / length : 0; set => time = value * length; }
        public float speed { get; set; } = 1f;
        public float normalizedSpeed { get => length > 0 ? speed / length : 0; set => speed = value * length; }
        public float length => clip != null ? clip.length : 0f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }

        /// <summary>
        /// Ignored here; Unity limits the state to these transforms.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }
    }

    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
}
