// Stand-in for Unity's UnityEngine.UI.RawImage (uGUI): a graphic showing a texture.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set
            {
                if (m_Texture == value)
                    return;
                m_Texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set
            {
                if (m_UVRect == value)
                    return;
                m_UVRect = value;
                SetVerticesDirty();
            }
        }

        public override Texture mainTexture => m_Texture;

        public override void SetNativeSize()
        {
            RectTransform rt = rectTransform;
            if (m_Texture == null || rt == null)
                return;
            // Unity rounds each size to whole pixels and first sets anchorMax to anchorMin; this
            // stub does neither.
            rt.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }
    }
}
