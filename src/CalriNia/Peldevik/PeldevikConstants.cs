/*
 * Collects names used with Unity's Standard shader: the file extension, shader and suffix strings,
 * the shader property names with their cached integer IDs, and shader keywords.
 * InitializePropertyFields turns each private property name into an ID with Shader.PropertyToID
 * and stores it in the matching public property. Until it runs, every *_ID property reads 0, so it
 * must be called before any code uses them.
 */
using UnityEngine;

namespace CalriNia.Peldevik
{
    public static class PeldevikConstants
    {
        /// <summary>
        /// Extension including its leading dot, ready to append to a file name.
        /// </summary>
        public const string DOT_PELDEVIK_EXTENSION = ".peldevik";

        #region NOT_ADJUSTABLE_CONSTANTS

        /// <summary>
        /// Name of Unity's built-in Standard shader, whose properties and keywords are listed
        /// below.
        /// </summary>
        public const string STANDARDSHADER = "Standard";
        /// <summary>
        /// Suffix Unity adds to the names of material copies it creates at runtime.
        /// </summary>
        public const string INSTANCE = "(Instance)";

        #endregion NOT_ADJUSTABLE_CONSTANTS

        #region SHADER_PROPERTIES

        #region NAME_DEFINITION

        /// <summary>
        /// These names are private, so outside code reaches them only through the IDs below.
        /// PropertyToID maps any string to an ID without checking that a shader has such a
        /// property, so a misspelt name fails silently.
        /// </summary>
        private const string PROPERTY_MAINTEX = "_MainTex";
        private const string PROPERTY_BUMPMAP = "_BumpMap";
        private const string PROPERTY_METALLICGLOSSMAP = "_MetallicGlossMap";
        private const string PROPERTY_SPECGLOSSMAP = "_SpecGlossMap";
        private const string PROPERTY_AOMAP = "_OcclusionMap";
        private const string PROPERTY_PARALLAXMAP = "_ParallaxMap";
        private const string PROPERTY_GLOSSINESS = "_Glossiness";
        private const string PROPERTY_METALLIC = "_Metallic";
        private const string PROPERTY_SPECCOLOR = "_SpecColor";
        private const string PROPERTY_ALPHA_CUTOFF = "_Cutoff";
        private const string PROPERTY_BUMPSCALE = "_BumpScale";
        private const string PROPERTY_HEIGHTSCALE = "_Parallax";
        private const string PROPERTY_OCCLUSIONSTRENGTH = "_OcclusionStrength";
        private const string PROPERTY_EMISSIONMAP = "_EmissionMap";
        private const string PROPERTY_EMISSIONCOLOR = "_EmissionColor";
        private const string PROPERTY_DETAILMASK = "_DetailMask";
        private const string PROPERTY_DETAIL_ALBEDOMAP = "_DetailAlbedoMap";
        private const string PROPERTY_DETAIL_NORMALMAP = "_DetailNormalMap";
        /// <summary>
        /// Selects which UV set the detail maps sample.
        /// </summary>
        private const string PROPERTY_DETAIL_UVLAYOUT = "_UVSec";
        private const string PROPERTY_DETAIL_NORMALMAP_SCALE = "_DetailNormalMapScale";
        /// <summary>
        /// Rendering mode of the Standard shader (opaque, cutout, fade or transparent), stored as a
        /// float property.
        /// </summary>
        private const string PROPERTY_MODE = "_Mode";

        #endregion NAME_DEFINITION

        #region PROPERTY_ID

        /// <summary>
        /// Public getters with private setters, so only InitializePropertyFields writes these. The
        /// IDs may differ between runs, so values stored in files would not carry over.
        /// </summary>
        public static int PROPERTY_MAINTEX_ID { get; private set; }
        public static int PROPERTY_BUMPMAP_ID { get; private set; }
        public static int PROPERTY_METALLICGLOSSMAP_ID { get; private set; }
        public static int PROPERTY_SPECGLOSSMAP_ID { get; private set; }
        public static int PROPERTY_AOMAP_ID { get; private set; }
        public static int PROPERTY_PARALLAXMAP_ID { get; private set; }
        public static int PROPERTY_GLOSSINESS_ID { get; private set; }
        public static int PROPERTY_METALLIC_ID { get; private set; }
        public static int PROPERTY_SPECCOLOR_ID { get; private set; }
        public static int PROPERTY_ALPHA_CUTOFF_ID { get; private set; }
        public static int PROPERTY_BUMPSCALE_ID { get; private set; }
        public static int PROPERTY_HEIGHTSCALE_ID { get; private set; }
        public static int PROPERTY_OCCLUSIONSTRENGTH_ID { get; private set; }
        public static int PROPERTY_EMISSIONMAP_ID { get; private set; }
        public static int PROPERTY_EMISSIONCOLOR_ID { get; private set; }
        public static int PROPERTY_DETAILMASK_ID { get; private set; }
        public static int PROPERTY_DETAIL_ALBEDOMAP_ID { get; private set; }
        public static int PROPERTY_DETAIL_NORMALMAP_ID { get; private set; }
        public static int PROPERTY_DETAIL_UVLAYOUT_ID { get; private set; }
        public static int PROPERTY_DETAIL_NORMALMAP_SCALE_ID { get; private set; }
        public static int PROPERTY_MODE_ID { get; private set; }

        #endregion PROPERTY_ID

        /// <summary>
        /// Calling this again within a session recomputes the same IDs, so repeated calls change
        /// nothing.
        /// </summary>
        public static void InitializePropertyFields()
        {
            PROPERTY_MAINTEX_ID = Shader.PropertyToID(PROPERTY_MAINTEX);
            PROPERTY_BUMPMAP_ID = Shader.PropertyToID(PROPERTY_BUMPMAP);
            PROPERTY_METALLICGLOSSMAP_ID = Shader.PropertyToID(PROPERTY_METALLICGLOSSMAP);
            PROPERTY_SPECGLOSSMAP_ID = Shader.PropertyToID(PROPERTY_SPECGLOSSMAP);
            PROPERTY_AOMAP_ID = Shader.PropertyToID(PROPERTY_AOMAP);
            PROPERTY_PARALLAXMAP_ID = Shader.PropertyToID(PROPERTY_PARALLAXMAP);
            PROPERTY_GLOSSINESS_ID = Shader.PropertyToID(PROPERTY_GLOSSINESS);
            PROPERTY_METALLIC_ID = Shader.PropertyToID(PROPERTY_METALLIC);
            PROPERTY_SPECCOLOR_ID = Shader.PropertyToID(PROPERTY_SPECCOLOR);
            PROPERTY_ALPHA_CUTOFF_ID = Shader.PropertyToID(PROPERTY_ALPHA_CUTOFF);
            PROPERTY_BUMPSCALE_ID = Shader.PropertyToID(PROPERTY_BUMPSCALE);
            PROPERTY_HEIGHTSCALE_ID = Shader.PropertyToID(PROPERTY_HEIGHTSCALE);
            PROPERTY_OCCLUSIONSTRENGTH_ID = Shader.PropertyToID(PROPERTY_OCCLUSIONSTRENGTH);
            PROPERTY_EMISSIONMAP_ID = Shader.PropertyToID(PROPERTY_EMISSIONMAP);
            PROPERTY_EMISSIONCOLOR_ID = Shader.PropertyToID(PROPERTY_EMISSIONCOLOR);
            PROPERTY_DETAILMASK_ID = Shader.PropertyToID(PROPERTY_DETAILMASK);
            PROPERTY_DETAIL_ALBEDOMAP_ID = Shader.PropertyToID(PROPERTY_DETAIL_ALBEDOMAP);
            PROPERTY_DETAIL_NORMALMAP_ID = Shader.PropertyToID(PROPERTY_DETAIL_NORMALMAP);
            PROPERTY_DETAIL_UVLAYOUT_ID = Shader.PropertyToID(PROPERTY_DETAIL_UVLAYOUT);
            PROPERTY_DETAIL_NORMALMAP_SCALE_ID = Shader.PropertyToID(PROPERTY_DETAIL_NORMALMAP_SCALE);
            PROPERTY_MODE_ID = Shader.PropertyToID(PROPERTY_MODE);
        }

        #region KEYWORDS

        /// <summary>
        /// Keywords the Standard shader uses to switch features on; a material needs the matching
        /// keyword enabled before a texture such as a normal or emission map takes effect.
        /// </summary>
        public const string KEYWORD_NORMALMAP = "_NORMALMAP";
        public const string KEYWORD_METALLICGLOSSMAP = "_METALLICGLOSSMAP";
        public const string KEYWORD_SPECGLOSSMAP = "_SPECGLOSSMAP";
        public const string KEYWORD_PARALLAXMAP = "_PARALLAXMAP";
        public const string KEYWORD_EMISSION = "_EMISSION";
        /// <summary>
        /// Keyword that turns on the detail albedo and detail normal maps.
        /// </summary>
        public const string KEYWORD_DETAILMAPS = "_DETAIL_MULX2";

        #endregion KEYWORDS

        #endregion SHADER_PROPERTIES
    }
}
