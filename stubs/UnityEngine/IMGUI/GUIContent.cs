// Stand-in for Unity's UnityEngine.GUIContent (IMGUI module): text, image and tooltip.
using System;

namespace UnityEngine
{
    [Serializable]
    public class GUIContent
    {
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
        public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
        public GUIContent(string text, Texture image, string tooltip) { this.text = text; this.image = image; this.tooltip = tooltip; }
        public GUIContent(GUIContent src) { text = src.text; image = src.image; tooltip = src.tooltip; }

        /// <summary>
        /// Builds a new instance on every read, whereas Unity returns one shared instance.
        /// </summary>
        public static GUIContent none => new GUIContent("");

        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
    }
}
