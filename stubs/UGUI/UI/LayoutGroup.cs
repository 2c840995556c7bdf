// Stand-in for Unity's UnityEngine.UI.LayoutGroup (uGUI): base of layout groups (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectTransform rectTransform => transform as RectTransform;

        public RectOffset padding
        {
            get => m_Padding;
            set => m_Padding = value;
        }

        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;

        /// <summary>
        /// Empty in this stub; Unity gathers the active child RectTransforms here.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() { }

        public virtual void CalculateLayoutInputVertical() { }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();
    }
}
