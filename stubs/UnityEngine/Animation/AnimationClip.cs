// Stand-in for Unity's UnityEngine.AnimationClip (animation module): length, rate, events and curves as data; sampling sets nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Motion
    {
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        readonly Dictionary<(string, Type, string), AnimationCurve> m_Curves = new Dictionary<(string, Type, string), AnimationCurve>();
        float m_Length;

        public AnimationClip() { }

        public float length
        {
            get
            {
                float l = m_Length;
                foreach (var c in m_Curves.Values)
                    if (c.length > 0) l = Math.Max(l, c[c.length - 1].time);
                return l;
            }
            set => m_Length = value;
        }

        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
        /// <summary>
        /// These flags are always false in this stub, while Unity derives them from the clip's
        /// curves.
        /// </summary>
        public bool humanMotion => false;
        public bool empty => m_Curves.Count == 0;
        public bool hasGenericRootTransform => false;
        public bool hasMotionCurves => false;
        public bool hasRootCurves => false;
        public Bounds localBounds { get; set; }
        public new bool isLooping => wrapMode == WrapMode.Loop;

        public AnimationEvent[] events
        {
            get => m_Events.ToArray();
            set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); }
        }

        public void AddEvent(AnimationEvent evt) => m_Events.Add(evt);

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            if (curve == null) m_Curves.Remove((relativePath, type, propertyName));
            else m_Curves[(relativePath, type, propertyName)] = curve;
        }

        public void ClearCurves() => m_Curves.Clear();

        public void EnsureQuaternionContinuity() { }

        /// <summary>
        /// Nothing is set on the object, unlike Unity, which writes the clip's sampled values to
        /// it.
        /// </summary>
        public void SampleAnimation(GameObject go, float time) { }
    }
}
