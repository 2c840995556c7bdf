// Stand-in for Unity's UnityEngine.AnimationCurve (animation module): keys with Hermite evaluation and wrap modes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve : IEquatable<AnimationCurve>
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            if (keys != null) m_Keys = keys.OrderBy(k => k.time).ToList();
        }

        public AnimationCurve() { }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set => m_Keys = (value ?? new Keyframe[0]).OrderBy(k => k.time).ToList();
        }

        public Keyframe this[int index] => m_Keys[index];

        public int length => m_Keys.Count;

        public WrapMode preWrapMode { get; set; } = WrapMode.ClampForever;

        public WrapMode postWrapMode { get; set; } = WrapMode.ClampForever;

        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        public int AddKey(Keyframe key)
        {
            if (m_Keys.Any(k => k.time == key.time)) return -1;
            m_Keys.Add(key);
            m_Keys = m_Keys.OrderBy(k => k.time).ToList();
            return m_Keys.IndexOf(key);
        }

        public int MoveKey(int index, Keyframe key)
        {
            m_Keys.RemoveAt(index);
            return AddKey(key);
        }

        public void RemoveKey(int index) => m_Keys.RemoveAt(index);

        public void ClearKeys() => m_Keys.Clear();

        /// <summary>
        /// The weight argument is ignored here, unlike Unity; the middle key's tangents become the
        /// slope between its neighbours, so keys (0,0), (1,5) and (2,10) give (10-0)/(2-0) = 5.
        /// </summary>
        public void SmoothTangents(int index, float weight)
        {
            if (index <= 0 || index >= m_Keys.Count - 1) return;
            var prev = m_Keys[index - 1];
            var next = m_Keys[index + 1];
            var k = m_Keys[index];
            float slope = (next.value - prev.value) / Math.Max(1e-6f, next.time - prev.time);
            k.inTangent = k.outTangent = slope;
            m_Keys[index] = k;
        }

        /// <summary>
        /// Each segment is plain cubic Hermite from the tangents alone; key weights, which Unity
        /// honours for weighted keys, play no part here.
        /// </summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (m_Keys.Count == 1) return m_Keys[0].value;
            float start = m_Keys[0].time, end = m_Keys[m_Keys.Count - 1].time;
            float len = end - start;
            if (time < start) time = Wrap(time, start, len, preWrapMode);
            else if (time > end) time = Wrap(time, start, len, postWrapMode);
            if (time <= start) return m_Keys[0].value;
            if (time >= end) return m_Keys[m_Keys.Count - 1].value;
            int i = 1;
            while (i < m_Keys.Count && m_Keys[i].time < time) i++;
            var a = m_Keys[i - 1];
            var b = m_Keys[i];
            float dt = b.time - a.time;
            if (dt <= 0) return b.value;
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        static float Wrap(float time, float start, float len, WrapMode mode)
        {
            if (len <= 0) return start;
            switch (mode)
            {
                case WrapMode.Loop:
                    return start + Mathf.Repeat(time - start, len);
                case WrapMode.PingPong:
                    return start + Mathf.PingPong(time - start, len);
                default:
                    return time;
            }
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => Linear(timeStart, value, timeEnd, value);

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd) return new AnimationCurve(new Keyframe(timeStart, valueStart));
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public bool Equals(AnimationCurve other) => other != null && m_Keys.SequenceEqual(other.m_Keys) && preWrapMode == other.preWrapMode && postWrapMode == other.postWrapMode;
        public override bool Equals(object o) => o is AnimationCurve c && Equals(c);
        public override int GetHashCode() => m_Keys.Count;
    }
}
