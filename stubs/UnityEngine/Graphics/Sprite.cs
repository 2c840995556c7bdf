// Stand-in for Unity's UnityEngine.Sprite (core module): a rectangle of a texture with pivot and pixels-per-unit; no drawing.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit = 100f;
        Vector4 m_Border;

        Sprite() { }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero, false);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, border, false);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border, bool generateFallbackPhysicsShape)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            if (rect.xMax > texture.width + 0.001f || rect.yMax > texture.height + 0.001f || rect.x < 0 || rect.y < 0)
                throw new ArgumentException("Could not create sprite: rect is outside the texture.");
            return new Sprite
            {
                m_Texture = texture,
                m_Rect = rect,
                m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                m_PixelsPerUnit = pixelsPerUnit,
                m_Border = border,
                name = texture.name
            };
        }

        internal override void CopyAssetStateTo(Object copy)
        {
            var s = (Sprite)copy;
            s.m_Texture = m_Texture; s.m_Rect = m_Rect; s.m_Pivot = m_Pivot; s.m_PixelsPerUnit = m_PixelsPerUnit; s.m_Border = m_Border;
        }

        public Texture2D texture => m_Texture;
        public Texture2D associatedAlphaSplitTexture => null;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => m_Border;
        /// <summary>
        /// Always false here, so no sprite looks atlas-packed; in Unity it is true for sprites
        /// packed into a sprite atlas.
        /// </summary>
        public bool packed => false;
        public SpritePackingMode packingMode => SpritePackingMode.Rectangle;

        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0), new Vector3(size.x, size.y, 0));
            }
        }

        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                // Always the four corners of the whole rect, taken from bounds; Unity's Tight mesh
                // type can instead give a mesh traced around the opaque pixels with more vertices.
                return new[] { new Vector2(b.min.x, b.min.y), new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.max.x, b.min.y) };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 3, 0 };

        public Vector2[] uv
        {
            get
            {
                float w = Math.Max(1, m_Texture.width), h = Math.Max(1, m_Texture.height);
                return new[]
                {
                    new Vector2(m_Rect.xMin / w, m_Rect.yMin / h), new Vector2(m_Rect.xMin / w, m_Rect.yMax / h),
                    new Vector2(m_Rect.xMax / w, m_Rect.yMax / h), new Vector2(m_Rect.xMax / w, m_Rect.yMin / h)
                };
            }
        }
    }
}
