// Stand-in for Unity's UnityEngine.SpriteRenderer (core module): sprite, colour and flips kept as data; nothing is drawn.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public float adaptiveModeThreshold { get; set; } = 0.5f;
        public SpriteTileMode tileMode { get; set; }
        public SpriteMaskInteraction maskInteraction { get; set; }
        public SpriteSortPoint spriteSortPoint { get; set; }

        /// <summary>
        /// Ignores drawMode and size; Unity bounds sliced and tiled sprites by size.
        /// </summary>
        internal override Bounds LocalDrawBounds => sprite != null ? sprite.bounds : default;
    }

    public enum SpriteTileMode { Continuous = 0, Adaptive = 1 }

    public enum SpriteSortPoint { Center = 0, Pivot = 1 }
}
