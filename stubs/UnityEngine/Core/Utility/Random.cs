// Stand-in for Unity's UnityEngine.Random (core module): seedable random numbers (xorshift128, like Unity's generator family).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        [Serializable]
        public struct State
        {
            [SerializeField] internal uint s0;
            [SerializeField] internal uint s1;
            [SerializeField] internal uint s2;
            [SerializeField] internal uint s3;
        }

        static readonly object s_Lock = new object();
        static State s_State = Seeded((int)DateTime.UtcNow.Ticks);

        static State Seeded(int seed)
        {
            var st = new State { s0 = (uint)seed };
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        static uint Next()
        {
            lock (s_Lock)
            {
                uint t = s_State.s0 ^ (s_State.s0 << 11);
                s_State.s0 = s_State.s1;
                s_State.s1 = s_State.s2;
                s_State.s2 = s_State.s3;
                s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
                return s_State.s3;
            }
        }

        public static void InitState(int seed)
        {
            lock (s_Lock) s_State = Seeded(seed);
        }

        [Obsolete] public static int seed { get => (int)s_State.s0; set => InitState(value); }

        public static State state
        {
            get { lock (s_Lock) return s_State; }
            set { lock (s_Lock) s_State = value; }
        }

        /// <summary>Uniform float in [0, 1] (both ends included, as Unity's value).</summary>
        public static float value => (Next() & 0x7FFFFF) / (float)0x7FFFFF;

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive) return minInclusive;
            return minInclusive + (int)(Next() % (uint)(maxExclusive - minInclusive));
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    var v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                while (true)
                {
                    var v = insideUnitSphere;
                    if (v.sqrMagnitude > 1e-6f) return v.normalized;
                }
            }
        }

        public static Quaternion rotation => Quaternion.Normalize(new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)));

        public static Quaternion rotationUniform
        {
            get
            {
                float u1 = value, u2 = value, u3 = value;
                float a = Mathf.Sqrt(1 - u1), b = Mathf.Sqrt(u1);
                return new Quaternion(a * Mathf.Sin(2 * Mathf.PI * u2), a * Mathf.Cos(2 * Mathf.PI * u2), b * Mathf.Sin(2 * Mathf.PI * u3), b * Mathf.Cos(2 * Mathf.PI * u3));
            }
        }

        public static Color ColorHSV() => ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax) => ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f);
        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) => ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f);

        public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
        {
            float h = Mathf.Lerp(hueMin, hueMax, value);
            float s = Mathf.Lerp(saturationMin, saturationMax, value);
            float v = Mathf.Lerp(valueMin, valueMax, value);
            Color c = Color.HSVToRGB(h, s, v, true);
            c.a = Mathf.Lerp(alphaMin, alphaMax, value);
            return c;
        }
    }
}
