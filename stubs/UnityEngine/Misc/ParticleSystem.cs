// Stand-in for Unity's UnityEngine.ParticleSystem (particle module): play state and module settings as data; no particles are simulated.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Paused;
        float m_StartedAt;
        readonly MainData m_Main = new MainData();
        readonly EmissionData m_Emission = new EmissionData { enabled = true, rateOverTime = new MinMaxCurve(10f) };

        internal sealed class MainData
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public MinMaxCurve startLifetime = new MinMaxCurve(5f);
            public MinMaxCurve startSpeed = new MinMaxCurve(5f);
            public MinMaxCurve startSize = new MinMaxCurve(1f);
            public MinMaxCurve startRotation = new MinMaxCurve(0f);
            public MinMaxCurve startDelay = new MinMaxCurve(0f);
            public MinMaxGradient startColor = new MinMaxGradient(Color.white);
            public float simulationSpeed = 1f;
            public int maxParticles = 1000;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public ParticleSystemStopAction stopAction;
            public MinMaxCurve gravityModifier = new MinMaxCurve(0f);
        }

        internal sealed class EmissionData
        {
            public bool enabled;
            public MinMaxCurve rateOverTime;
            public MinMaxCurve rateOverDistance = new MinMaxCurve(0f);
        }

        public MainModule main => new MainModule(m_Main);
        public EmissionModule emission => new EmissionModule(m_Emission);

        /// <summary>
        /// A non-looping system counts as ended after duration plus startLifetime.constantMax of
        /// game time, e.g. 5 + 5 = 10 seconds with the defaults, whereas Unity goes by its live
        /// particles.
        /// </summary>
        public bool isPlaying => m_Playing && !m_Paused && (m_Main.loop || Time.time - m_StartedAt < m_Main.duration + m_Main.startLifetime.constantMax);
        public bool isEmitting => isPlaying && m_Emission.enabled;
        public bool isStopped => !m_Playing;
        public bool isPaused => m_Paused;
        public int particleCount => 0;
        /// <summary>
        /// Time keeps running during a pause because m_StartedAt is not shifted, whereas Unity
        /// freezes playback time while paused.
        /// </summary>
        public float time { get => m_Playing ? Time.time - m_StartedAt : 0f; set => m_StartedAt = Time.time - value; }
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;
        public float totalTime => time;

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            // Restarts from zero even after Pause, whereas Unity resumes a paused system from its
            // previous time.
            m_Playing = true;
            m_Paused = false;
            m_StartedAt = Time.time;
            if (withChildren) foreach (var ps in Children()) ps.Play(false);
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            // stopBehavior reaches only the children; either behavior makes isPlaying false at
            // once.
            m_Playing = false;
            m_Paused = false;
            if (withChildren) foreach (var ps in Children()) ps.Stop(false, stopBehavior);
        }

        public void Pause() => Pause(true);
        public void Pause(bool withChildren) { if (m_Playing) m_Paused = true; if (withChildren) foreach (var ps in Children()) ps.Pause(false); }
        /// <summary>
        /// Clear, Simulate and Emit do nothing and particleCount stays 0, where Unity would remove,
        /// advance or spawn particles.
        /// </summary>
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public bool IsAlive() => isPlaying;
        /// <summary>
        /// withChildren is ignored; only this system's own state counts.
        /// </summary>
        public bool IsAlive(bool withChildren) => isPlaying;
        public void Simulate(float t) { }
        public void Simulate(float t, bool withChildren) { }
        public void Simulate(float t, bool withChildren, bool restart) { }
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep) { }
        public void Emit(int count) { }
        public void Emit(EmitParams emitParams, int count) { }

        ParticleSystem[] Children()
        {
            var all = GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => p != this);
        }

        public struct MainModule
        {
            readonly MainData d;
            internal MainModule(MainData data) { d = data; }
            public float duration { get => d.duration; set => d.duration = value; }
            public bool loop { get => d.loop; set => d.loop = value; }
            public bool playOnAwake { get => d.playOnAwake; set => d.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => d.startLifetime; set => d.startLifetime = value; }
            public MinMaxCurve startSpeed { get => d.startSpeed; set => d.startSpeed = value; }
            public MinMaxCurve startSize { get => d.startSize; set => d.startSize = value; }
            public MinMaxCurve startRotation { get => d.startRotation; set => d.startRotation = value; }
            public MinMaxCurve startDelay { get => d.startDelay; set => d.startDelay = value; }
            public MinMaxGradient startColor { get => d.startColor; set => d.startColor = value; }
            public float simulationSpeed { get => d.simulationSpeed; set => d.simulationSpeed = value; }
            public int maxParticles { get => d.maxParticles; set => d.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => d.simulationSpace; set => d.simulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => d.scalingMode; set => d.scalingMode = value; }
            public ParticleSystemStopAction stopAction { get => d.stopAction; set => d.stopAction = value; }
            public MinMaxCurve gravityModifier { get => d.gravityModifier; set => d.gravityModifier = value; }
        }

        public struct EmissionModule
        {
            readonly EmissionData d;
            internal EmissionModule(EmissionData data) { d = data; }
            public bool enabled { get => d.enabled; set => d.enabled = value; }
            public MinMaxCurve rateOverTime { get => d.rateOverTime; set => d.rateOverTime = value; }
            /// <summary>
            /// Setting it replaces the whole curve with a constant, whereas Unity only rescales the
            /// existing curve or range.
            /// </summary>
            public float rateOverTimeMultiplier { get => d.rateOverTime.constant; set => d.rateOverTime = new MinMaxCurve(value); }
            public MinMaxCurve rateOverDistance { get => d.rateOverDistance; set => d.rateOverDistance = value; }
            public int burstCount => 0;
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public float startLifetime { get; set; }
            public Color32 startColor { get; set; }
        }

        [Serializable]
        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; curve = null; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curve = null; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { mode = ParticleSystemCurveMode.Curve; constantMin = constantMax = 0; this.curve = curve; curveMultiplier = multiplier; }

            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set => constantMin = constantMax = value; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public AnimationCurve curve { get; set; }
            public float curveMultiplier { get; set; }

            /// <summary>
            /// A TwoCurves value gives constantMax, since no minimum or maximum curves are kept
            /// here.
            /// </summary>
            public float Evaluate(float time) => mode == ParticleSystemCurveMode.Curve && curve != null ? curve.Evaluate(time) * curveMultiplier : constantMax;
            public float Evaluate(float time, float lerpFactor) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, lerpFactor) : Evaluate(time);

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color) { mode = ParticleSystemGradientMode.Color; colorMin = colorMax = color; gradient = null; }
            public MinMaxGradient(Color min, Color max) { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; gradient = null; }
            public MinMaxGradient(Gradient gradient) { mode = ParticleSystemGradientMode.Gradient; colorMin = colorMax = Color.white; this.gradient = gradient; }

            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set => colorMin = colorMax = value; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }

            public Color Evaluate(float time) => mode == ParticleSystemGradientMode.Gradient && gradient != null ? gradient.Evaluate(time) : colorMax;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }
    }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public Mesh mesh { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
    }
}
