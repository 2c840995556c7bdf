/*
 * Sets a Unity material's blend, depth, keyword and render-queue state for a chosen rendering
 * mode. The string constants and enum-derived name arrays give the tag values and keywords, and
 * cached property IDs address the numeric properties. ChangeRenderMode is the only public entry
 * point. It forwards to SetupMaterialWithRenderingMode, which first resets shared depth and colour
 * state for every preset mode and then switches on the mode to write the per-mode blend factors,
 * depth write, alpha keywords and render queue.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.Assembly.Utilities
{
    /// <summary>
    /// Utility class for customizing the shader properties
    /// </summary>
    public static class MRTKShaderUtils
    {
        #region Unity Standard Shader Parameters

        // Constants
        public const string MRTK_SHADER_NAME = "Mixed Reality Toolkit";

        public const string TMPRO_SHADER_NAME = "TextMeshPro";

        public const string LEGACY_SHADERS_PATH = "Legacy Shaders/";
        public const string TRANSPARENT_SHADERS_PATH = "/Transparent/";
        public const string TRANSPARENT_CUTOUT_SHADERS_PATH = "/Transparent/Cutout/";

        /// <summary>
        /// The RenderType tag and the alpha keywords are set through these strings. The private int
        /// IDs below are built from the same literals with Shader.PropertyToID, so a rename on one
        /// side must be matched on the other.
        /// </summary>
        public static class BaseStyles
        {
            public const string RENDER_TYPE_NAME = "RenderType";
            public const string RENDERING_MODE_NAME = "_Mode";
            public const string CUSTOM_RENDERING_MODE_NAME = "_CustomMode";
            public const string SOURCE_BLEND_NAME = "_SrcBlend";
            public const string DESTINATION_BLEND_NAME = "_DstBlend";
            public const string BLEND_OPERATION_NAME = "_BlendOp";
            public const string DEPTH_TEST_NAME = "_ZTest";
            public const string DEPTH_WRITE_NAME = "_ZWrite";
            public const string DEPTH_OFFSET_FACTOR_NAME = "_ZOffsetFactor";
            public const string DEPTH_OFFSET_UNITS_NAME = "_ZOffsetUnits";
            public const string COLOR_WRITE_MASK_NAME = "_ColorWriteMask";
            public const string CULL_MODE_NAME = "_CullMode";
            public const string RENDER_QUEUE_OVERRIDE_NAME = "_RenderQueueOverride";
            public const string ALPHA_TEST_ON_NAME = "_ALPHATEST_ON";
            public const string ALPHA_BLEND_ON_NAME = "_ALPHABLEND_ON";

            /// <summary>
            /// Enum.GetNames returns names ordered by value. These enums run 0, 1, 2… without gaps,
            /// so indexing with a cast member yields its own name:
            /// RenderingModeNames[(int)RenderingMode.Fade] is "Fade".
            /// </summary>
            public static readonly string[] RenderingModeNames = Enum.GetNames(typeof(RenderingMode));
            public static readonly string[] CustomRenderingModeNames = Enum.GetNames(typeof(CustomRenderingMode));
            public static readonly string[] DepthWriteNames = Enum.GetNames(typeof(DepthWrite));
        }

        /// <summary>
        /// The order of these members is load-bearing, because the setup code looks up tag names by
        /// the cast integer value.
        /// </summary>
        public enum RenderingMode
        {
            Opaque,
            Cutout,
            Fade,
            Transparent,
            Additive,
            Custom
        }

        /// <summary>
        /// These values are written as ints into _CustomMode and also index
        /// CustomRenderingModeNames for the Custom case.
        /// </summary>
        public enum CustomRenderingMode
        {
            Opaque,
            Cutout,
            Fade
        }

        /// <summary>
        /// Off = 0 and On = 1 are the integers written into the _ZWrite property.
        /// </summary>
        public enum DepthWrite
        {
            Off,
            On
        }

        /// <summary>
        /// Shader Property Ids used by ShaderUtils
        /// </summary>
        private static readonly int BlendOp = Shader.PropertyToID("_BlendOp");
        /// <summary>
        /// Each ID is computed once when the class is initialised, so repeated mode changes avoid
        /// hashing the property name on every call.
        /// </summary>
        private static readonly int ZTest = Shader.PropertyToID("_ZTest");
        private static readonly int ZOffsetFactor = Shader.PropertyToID("_ZOffsetFactor");
        private static readonly int ZOffsetUnits = Shader.PropertyToID("_ZOffsetUnits");
        private static readonly int WriteMask = Shader.PropertyToID("_ColorWriteMask");

        /// <summary>
        /// Calls setup with customMode Opaque and no queue override. So passing Custom here sets
        /// the RenderType tag to "Opaque", disables both alpha keywords and leaves renderQueue as
        /// it was.
        /// </summary>
        public static void ChangeRenderMode(Material material, RenderingMode mode) => SetupMaterialWithRenderingMode(material, mode);

        #endregion Unity Standard Shader Parameters

        #region Mixed Reality Toolkit Shader Parameters

        /// <summary>
        /// The preset cases write all four of these on every call. The Custom case writes none of
        /// them.
        /// </summary>
        private static readonly int CustomMode = Shader.PropertyToID("_CustomMode");
        private static readonly int SrcBlend = Shader.PropertyToID("_SrcBlend");
        private static readonly int DstBlend = Shader.PropertyToID("_DstBlend");
        private static readonly int ZWrite = Shader.PropertyToID("_ZWrite");

        #endregion Mixed Reality Toolkit Shader Parameters

        /// <summary>
        /// A negative renderQueueOverride means each preset uses its own default queue. Zero or
        /// above replaces it; for example, 3100 with Fade gives queue 3100 instead of Transparent.
        /// </summary>
        private static void SetupMaterialWithRenderingMode(Material material, RenderingMode mode,
            CustomRenderingMode customMode = CustomRenderingMode.Opaque, int renderQueueOverride = -1)
        {
            // Custom skips this block and keeps whatever blend op, depth test, depth offset and
            // colour mask the material already has. Every other mode resets them to additive
            // blending, LessEqual testing, zero offset and all colour channels.
            if (mode != RenderingMode.Custom)
            {
                material.SetInt(BlendOp, (int)UnityEngine.Rendering.BlendOp.Add);
                material.SetInt(ZTest, (int)UnityEngine.Rendering.CompareFunction.LessEqual);
                material.SetFloat(ZOffsetFactor, 0.0f);
                material.SetFloat(ZOffsetUnits, 0.0f);
                material.SetInt(WriteMask, (int)UnityEngine.Rendering.ColorWriteMask.All);
            }

            switch (mode)
            {
                // Source One with destination Zero overwrites the framebuffer colour. Depth is
                // written, and the Geometry queue is used unless an override is given.
                case RenderingMode.Opaque:
                    material.SetOverrideTag(BaseStyles.RENDER_TYPE_NAME, BaseStyles.RenderingModeNames[((int)RenderingMode.Opaque)]);
                    material.SetInt(CustomMode, (int)CustomRenderingMode.Opaque);
                    material.SetInt(SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                    material.SetInt(DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
                    material.SetInt(ZWrite, (int)DepthWrite.On);
                    material.DisableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                    material.DisableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                    material.renderQueue = renderQueueOverride >= 0 ? renderQueueOverride : (int)UnityEngine.Rendering.RenderQueue.Geometry;
                    break;
                // Blending and depth write match Opaque. The difference is that the alpha-test
                // keyword is enabled and the AlphaTest queue is the default.
                case RenderingMode.Cutout:
                    material.SetOverrideTag(BaseStyles.RENDER_TYPE_NAME, BaseStyles.RenderingModeNames[((int)RenderingMode.Cutout)]);
                    material.SetInt(CustomMode, (int)CustomRenderingMode.Cutout);
                    material.SetInt(SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                    material.SetInt(DstBlend, (int)UnityEngine.Rendering.BlendMode.Zero);
                    material.SetInt(ZWrite, (int)DepthWrite.On);
                    material.EnableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                    material.DisableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                    material.renderQueue = renderQueueOverride >= 0 ? renderQueueOverride : (int)UnityEngine.Rendering.RenderQueue.AlphaTest;
                    break;
                // SrcAlpha and OneMinusSrcAlpha give conventional alpha blending. Depth write is
                // off so surfaces behind stay visible through the blended one.
                case RenderingMode.Fade:
                    material.SetOverrideTag(BaseStyles.RENDER_TYPE_NAME, BaseStyles.RenderingModeNames[((int)RenderingMode.Fade)]);
                    material.SetInt(CustomMode, (int)CustomRenderingMode.Fade);
                    material.SetInt(SrcBlend, (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                    material.SetInt(DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    material.SetInt(ZWrite, (int)DepthWrite.Off);
                    material.DisableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                    material.EnableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                    material.renderQueue = renderQueueOverride >= 0 ? renderQueueOverride : (int)UnityEngine.Rendering.RenderQueue.Transparent;
                    break;
                // This differs from Fade only in the source factor One, which suits premultiplied
                // colour. The RenderType tag and _CustomMode receive the Fade values.
                case RenderingMode.Transparent:
                    material.SetOverrideTag(BaseStyles.RENDER_TYPE_NAME, BaseStyles.RenderingModeNames[((int)RenderingMode.Fade)]);
                    material.SetInt(CustomMode, (int)CustomRenderingMode.Fade);
                    material.SetInt(SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                    material.SetInt(DstBlend, (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                    material.SetInt(ZWrite, (int)DepthWrite.Off);
                    material.DisableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                    material.EnableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                    material.renderQueue = renderQueueOverride >= 0 ? renderQueueOverride : (int)UnityEngine.Rendering.RenderQueue.Transparent;
                    break;
                // One plus One adds the colour onto the framebuffer. Like Transparent, it is
                // tagged and stored as Fade and uses the Transparent queue.
                case RenderingMode.Additive:
                    material.SetOverrideTag(BaseStyles.RENDER_TYPE_NAME, BaseStyles.RenderingModeNames[((int)RenderingMode.Fade)]);
                    material.SetInt(CustomMode, (int)CustomRenderingMode.Fade);
                    material.SetInt(SrcBlend, (int)UnityEngine.Rendering.BlendMode.One);
                    material.SetInt(DstBlend, (int)UnityEngine.Rendering.BlendMode.One);
                    material.SetInt(ZWrite, (int)DepthWrite.Off);
                    material.DisableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                    material.EnableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                    material.renderQueue = renderQueueOverride >= 0 ? renderQueueOverride : (int)UnityEngine.Rendering.RenderQueue.Transparent;
                    break;
                // Only the tag, the two alpha keywords and optionally the queue change here. Blend
                // factors, _CustomMode and _ZWrite keep their prior values. For example,
                // customMode Cutout sets the tag "Cutout" and enables the alpha-test keyword.
                case RenderingMode.Custom:
                    material.SetOverrideTag(BaseStyles.RENDER_TYPE_NAME, BaseStyles.CustomRenderingModeNames[((int)customMode)]);
                    switch (customMode)
                    {
                        case CustomRenderingMode.Opaque:
                            material.DisableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                            material.DisableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                            break;
                        case CustomRenderingMode.Cutout:
                            material.EnableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                            material.DisableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                            break;
                        case CustomRenderingMode.Fade:
                            material.DisableKeyword(BaseStyles.ALPHA_TEST_ON_NAME);
                            material.EnableKeyword(BaseStyles.ALPHA_BLEND_ON_NAME);
                            break;
                    }
                    // With no override, the current queue is written back unchanged.
                    material.renderQueue = renderQueueOverride >= 0 ? renderQueueOverride : material.renderQueue;
                    break;
            }
        }
    }
}
