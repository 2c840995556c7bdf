// Stand-in for Unity's UnityEngine.UIElements.PanelSettings (UI Toolkit): settings shared by the UIDocuments drawn in one panel; owns that panel.
namespace UnityEngine.UIElements
{
    /// <summary>
    /// Holds panel settings as plain properties and creates its single RuntimePanel on first
    /// access.
    /// </summary>
    public class PanelSettings : ScriptableObject
    {
        private RuntimePanel _panel;

        public ThemeStyleSheet themeStyleSheet { get; set; }
        public RenderTexture targetTexture { get; set; }
        public PanelScaleMode scaleMode { get; set; } = PanelScaleMode.ConstantPhysicalSize;
        public float scale { get; set; } = 1f;
        public Vector2Int referenceResolution { get; set; } = new Vector2Int(1200, 800);
        public float match { get; set; }
        public float sortingOrder { get; set; }
        public int targetDisplay { get; set; }
        public bool clearColor { get; set; }
        public Color colorClearValue { get; set; } = Color.clear;

        internal RuntimePanel panel => _panel ??= new RuntimePanel(this);

        internal UIDocument updatingDocument { get; set; }
    }
}
