// Stand-in for Unity's UnityEngine.RenderSettings (core module): scene lighting settings as data.
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>
    /// These are plain statics that nothing in this class links to a scene, whereas Unity takes
    /// these values from the lighting settings saved with the active scene.
    /// </summary>
    public sealed class RenderSettings : Object
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; }
        public static float fogEndDistance { get; set; } = 300f;
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static Color ambientSkyColor { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static Color ambientEquatorColor { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static Color ambientGroundColor { get; set; } = new Color(0.2f, 0.2f, 0.2f);
        public static float ambientIntensity { get; set; } = 1f;
        public static AmbientMode ambientMode { get; set; } = AmbientMode.Skybox;
        public static float reflectionIntensity { get; set; } = 1f;
        public static int reflectionBounces { get; set; } = 1;
        public static DefaultReflectionMode defaultReflectionMode { get; set; }
        public static int defaultReflectionResolution { get; set; } = 128;
        public static Light sun { get; set; }
        public static Color subtractiveShadowColor { get; set; } = new Color(0.42f, 0.48f, 0.63f);
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
}
