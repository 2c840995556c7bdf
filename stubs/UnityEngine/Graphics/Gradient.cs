// Stand-in for Unity's UnityEngine.Gradient (core module): colour and alpha keys with real evaluation.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_ColorKeys.Clone(); set => m_ColorKeys = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_AlphaKeys.Clone(); set => m_AlphaKeys = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray(); }
        public GradientMode mode { get; set; } = GradientMode.Blend;
        public ColorSpace colorSpace { get; set; } = ColorSpace.Gamma;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = EvalColor(time);
            c.a = EvalAlpha(time);
            return c;
        }

        Color EvalColor(float t)
        {
            if (m_ColorKeys.Length == 0) return Color.white;
            if (t <= m_ColorKeys[0].time) return m_ColorKeys[0].color;
            for (int i = 1; i < m_ColorKeys.Length; i++)
            {
                if (t <= m_ColorKeys[i].time)
                {
                    // PerceptualBlend falls through to the plain RGB Lerp below, the same as
                    // Blend; Unity blends that mode in a perceptual colour space.
                    if (mode == GradientMode.Fixed) return m_ColorKeys[i].color;
                    var a = m_ColorKeys[i - 1];
                    var b = m_ColorKeys[i];
                    return Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, t));
                }
            }
            return m_ColorKeys[m_ColorKeys.Length - 1].color;
        }

        float EvalAlpha(float t)
        {
            if (m_AlphaKeys.Length == 0) return 1f;
            if (t <= m_AlphaKeys[0].time) return m_AlphaKeys[0].alpha;
            for (int i = 1; i < m_AlphaKeys.Length; i++)
            {
                if (t <= m_AlphaKeys[i].time)
                {
                    if (mode == GradientMode.Fixed) return m_AlphaKeys[i].alpha;
                    var a = m_AlphaKeys[i - 1];
                    var b = m_AlphaKeys[i];
                    return Mathf.Lerp(a.alpha, b.alpha, Mathf.InverseLerp(a.time, b.time, t));
                }
            }
            return m_AlphaKeys[m_AlphaKeys.Length - 1].alpha;
        }

        public bool Equals(Gradient other) => other != null && m_ColorKeys.SequenceEqual(other.m_ColorKeys) && m_AlphaKeys.SequenceEqual(other.m_AlphaKeys) && mode == other.mode;
        public override bool Equals(object obj) => obj is Gradient g && Equals(g);
        public override int GetHashCode() => m_ColorKeys.Length ^ m_AlphaKeys.Length;
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public enum GradientMode { Blend = 0, Fixed = 1, PerceptualBlend = 2 }

    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
}
