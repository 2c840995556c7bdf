// Stand-in for Unity's UnityEngine.QualitySettings (core module): quality level and settings as data.
namespace UnityEngine
{
    public sealed class QualitySettings
    {
        static int s_Level;

        public static string[] names { get; set; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; }
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static float shadowDistance { get; set; } = 150f;
        public static float lodBias { get; set; } = 1f;
        public static int maximumLODLevel { get; set; }
        public static int globalTextureMipmapLimit { get; set; }
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static bool softParticles { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.Medium;
        public static ColorSpace activeColorSpace { get; set; } = ColorSpace.Linear;
        public static ColorSpace desiredColorSpace => activeColorSpace;
        public static Rendering.RenderPipelineAsset renderPipeline { get; set; }
        public static int count => names.Length;

        public static int GetQualityLevel() => s_Level;

        public static void SetQualityLevel(int index) => SetQualityLevel(index, true);

        /// <summary>
        /// Only the level index is stored, clamped to 0..count-1, and applyExpensiveChanges is
        /// ignored. Unlike Unity, which loads that level's values into the other settings, changing
        /// the level here leaves shadowDistance, antiAliasing and the rest as they were.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => s_Level = System.Math.Max(0, System.Math.Min(names.Length - 1, index));

        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(s_Level + 1);

        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(s_Level - 1);

        /// <summary>
        /// The index is ignored and renderPipeline is always returned, while Unity returns the
        /// asset assigned to that quality level.
        /// </summary>
        public static Rendering.RenderPipelineAsset GetRenderPipelineAssetAt(int index) => renderPipeline;
    }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }

    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public enum ShadowResolution { Low = 0, Medium = 1, High = 2, VeryHigh = 3 }
}
