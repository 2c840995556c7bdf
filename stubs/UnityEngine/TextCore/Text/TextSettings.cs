// Stand-in for Unity's UnityEngine.TextCore.Text.TextSettings and FontAsset (text core module): text assets as data; no glyph rendering.
using System.Collections.Generic;

namespace UnityEngine.TextCore.Text
{
    public class TextSettings : ScriptableObject
    {
        public FontAsset defaultFontAsset { get; set; }
        public List<FontAsset> fallbackFontAssets { get; set; } = new List<FontAsset>();
        public bool matchMaterialPreset { get; set; } = true;
        public int missingCharacterUnicode { get; set; }
        public bool clearDynamicDataOnBuild { get; set; }
    }

    public class FontAsset : ScriptableObject
    {
        public Font sourceFontFile { get; set; }
        public List<FontAsset> fallbackFontAssetTable { get; set; } = new List<FontAsset>();
        public Material material { get; set; }

        /// <summary>
        /// Sets only the font and name; material stays null, unlike Unity, which builds an atlas
        /// and material.
        /// </summary>
        public static FontAsset CreateFontAsset(Font font) => font == null ? null : new FontAsset { sourceFontFile = font, name = font.name };
    }
}
