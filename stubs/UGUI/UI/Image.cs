// Stand-in for Unity's UnityEngine.UI.Image (uGUI): a graphic showing a sprite, with fill amount and type.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        public enum FillMethod
        {
            Horizontal = 0,
            Vertical = 1,
            Radial90 = 2,
            Radial180 = 3,
            Radial360 = 4
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private float m_FillAmount = 1f;

        private Sprite m_OverrideSprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : sprite;
            set
            {
                m_OverrideSprite = value;
                SetAllDirty();
            }
        }

        public Type type
        {
            get => m_Type;
            set
            {
                m_Type = value;
                SetVerticesDirty();
            }
        }

        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public int fillOrigin { get; set; }

        public bool fillClockwise { get; set; } = true;

        public bool fillCenter { get; set; } = true;

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                    return;
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }

        public bool preserveAspect { get; set; }

        public bool useSpriteMesh { get; set; }

        public float pixelsPerUnitMultiplier { get; set; } = 1f;

        public override Texture mainTexture => overrideSprite != null ? overrideSprite.texture : null;

        /// <summary>
        /// Always false here; Unity gives true when the sprite has a non-zero border.
        /// </summary>
        public bool hasBorder => false;

        public override void SetNativeSize()
        {
            Sprite s = overrideSprite;
            RectTransform rt = rectTransform;
            if (s == null || rt == null)
                return;
            // Uses the sprite rect in pixels and ignores pixels per unit, unlike Unity, which
            // divides by it.
            rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
            SetAllDirty();
        }
    }
}
