// Stand-in for Unity's UnityEngine.UI.Graphic (uGUI): base of visible uGUI elements: colour, material, raycast target; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        protected static Material s_DefaultUI;

        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        /// <summary>
        /// Null here unless a subclass assigns s_DefaultUI; Unity creates the default canvas
        /// material on first read.
        /// </summary>
        public static Material defaultGraphicMaterial => s_DefaultUI;

        public virtual Color color
        {
            get => m_Color;
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public Vector4 raycastPadding { get; set; }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>
        /// Always -1 in this stub; Unity reads it from the CanvasRenderer.
        /// </summary>
        public int depth => -1;

        public virtual Material defaultMaterial => defaultGraphicMaterial;

        public virtual Material material
        {
            get => m_Material != null ? m_Material : defaultMaterial;
            set
            {
                if (m_Material == value)
                    return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public virtual Material materialForRendering => material;

        public virtual Texture mainTexture => null;

        internal bool isVerticesDirty { get; private set; }
        internal bool isMaterialDirty { get; private set; }
        internal bool isLayoutDirty { get; private set; }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty() => isLayoutDirty = true;

        public virtual void SetVerticesDirty() => isVerticesDirty = true;

        public virtual void SetMaterialDirty() => isMaterialDirty = true;

        public virtual void Rebuild(CanvasUpdate update)
        {
            isVerticesDirty = false;
            isMaterialDirty = false;
        }

        public virtual void LayoutComplete() => isLayoutDirty = false;

        public virtual void GraphicUpdateComplete() { }

        public virtual void SetNativeSize() { }

        public virtual bool Raycast(Vector2 sp, Camera eventCamera) => isActiveAndEnabled && raycastTarget;

        /// <summary>No tweening: the colour (or its alpha) is set at once.</summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CrossFadeColor(targetColor, duration, ignoreTimeScale, useAlpha, true);
        }

        /// <summary>
        /// Writes the color property, which marks vertices dirty; Unity instead tweens the
        /// CanvasRenderer colour and leaves color unchanged.
        /// </summary>
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha, bool useRGB)
        {
            Color c = color;
            if (useRGB)
            {
                c.r = targetColor.r;
                c.g = targetColor.g;
                c.b = targetColor.b;
            }
            if (useAlpha)
                c.a = targetColor.a;
            color = c;
        }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            Color c = color;
            c.a = alpha;
            color = c;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
    }
}
