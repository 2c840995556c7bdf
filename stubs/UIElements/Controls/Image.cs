// Stand-in for Unity's UnityEngine.UIElements.Image (UI Toolkit): an element that shows a texture, sprite or vector image.
namespace UnityEngine.UIElements
{
    public class Image : VisualElement
    {
        public static readonly string ussClassName = "unity-image";

        private Texture m_Image;
        private Sprite m_Sprite;
        private VectorImage m_VectorImage;

        public Image()
        {
            AddToClassList(ussClassName);
        }

        public Texture image
        {
            get => m_Image;
            set
            {
                m_Image = value;
                if (value != null)
                {
                    m_Sprite = null;
                    m_VectorImage = null;
                }
                MarkDirtyRepaint();
            }
        }

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (value != null)
                {
                    m_Image = null;
                    m_VectorImage = null;
                }
                MarkDirtyRepaint();
            }
        }

        public VectorImage vectorImage
        {
            get => m_VectorImage;
            set
            {
                m_VectorImage = value;
                if (value != null)
                {
                    m_Image = null;
                    m_Sprite = null;
                }
                MarkDirtyRepaint();
            }
        }

        /// <summary>
        /// This stub stores the rectangle on its own, so setting it leaves uv untouched. In Unity
        /// the source rectangle is converted into the image's uv coordinates.
        /// </summary>
        public Rect sourceRect { get; set; }

        public Rect uv { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Color tintColor { get; set; } = Color.white;
    }
}
