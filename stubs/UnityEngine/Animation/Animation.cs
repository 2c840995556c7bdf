// Stand-in for Unity's UnityEngine.Animation (legacy animation module): clips by name and which one is playing; the playing state's time
// advances with the frame loop, nothing is sampled.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public bool isPlaying => m_States.Any(s => s.enabled && IsRunning(s));

        static bool IsRunning(AnimationState s) => s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong || s.wrapMode == WrapMode.ClampForever || s.time < s.length;

        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);

        public int GetClipCount() => m_States.Count;

        public void AddClip(AnimationClip clip, string newName)
        {
            RemoveClip(newName);
            m_States.Add(new AnimationState(clip, newName));
        }

        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) => AddClip(clip, newName);
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) => AddClip(clip, newName);

        public void RemoveClip(AnimationClip clip) => m_States.RemoveAll(s => s.clip == clip);
        public void RemoveClip(string clipName) => m_States.RemoveAll(s => s.name == clipName);

        public AnimationClip GetClip(string name) => this[name]?.clip;

        public bool Play() => Play(PlayMode.StopSameLayer);

        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            if (this[clip.name] == null) AddClip(clip, clip.name);
            return Play(clip.name, mode);
        }

        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);

        public bool Play(string animation, PlayMode mode)
        {
            var s = this[animation];
            if (s == null) return false;
            // Every state is disabled whatever the mode or layer, whereas Unity's StopSameLayer
            // stops only the states on the same layer.
            foreach (var o in m_States) o.enabled = false;
            s.enabled = true;
            s.time = 0f;
            if (s.wrapMode == WrapMode.Default) s.wrapMode = wrapMode;
            return true;
        }

        /// <summary>
        /// Cross-fades and Blend here switch instantly to the named state with no fade, and Blend
        /// stops the other states, unlike Unity, which blends weights over time.
        /// </summary>
        public void CrossFade(string animation) => Play(animation);
        public void CrossFade(string animation, float fadeLength) => Play(animation);
        public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation, mode);
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) => Play(animation);

        public AnimationState PlayQueued(string animation) => PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
        public AnimationState PlayQueued(string animation, QueueMode queue) => PlayQueued(animation, queue, PlayMode.StopSameLayer);

        /// <summary>
        /// The state plays at once rather than queuing behind running states, and the existing
        /// state is returned, not the queued copy Unity creates.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            Play(animation, mode);
            return this[animation];
        }

        public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) => PlayQueued(animation, queue, mode);

        public void Stop() { foreach (var s in m_States) s.enabled = false; }
        public void Stop(string name) { var s = this[name]; if (s != null) s.enabled = false; }
        public void Rewind() { foreach (var s in m_States) s.time = 0; }
        public void Rewind(string name) { var s = this[name]; if (s != null) s.time = 0; }
        public void Sample() { }
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled && IsRunning(s); }
        public void SyncLayer(int layer) { }

        public IEnumerator GetEnumerator() => m_States.ToArray().GetEnumerator();
    }

    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1 }
}
