// Stand-in for Unity's UnityEngine.Font (text rendering module): a font name and size; no glyphs are rasterized.
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }

        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic => true;
        public int fontSize { get; set; } = 16;
        public int ascent => fontSize;
        public int lineHeight => fontSize;

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new Font(fontname) { fontSize = size, fontNames = new[] { fontname } };

        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) => new Font(fontnames.Length > 0 ? fontnames[0] : "") { fontSize = size, fontNames = fontnames };

        /// <summary>
        /// Always empty, unlike Unity, which lists the installed OS fonts.
        /// </summary>
        public static string[] GetOSInstalledFontNames() => new string[0];

        public static string[] GetPathsToOSFonts() => new string[0];

        public bool HasCharacter(char c) => true;

        /// <summary>
        /// No-op; Unity renders these glyphs into the font texture.
        /// </summary>
        public void RequestCharactersInTexture(string characters) { }

        public void RequestCharactersInTexture(string characters, int size) { }

        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
    }
}
