// Stand-in for Unity's UnityEngine.UI.LayoutGroup (uGUI): base of layout groups (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectTransform rectTransform => transform as RectTransform;

        public virtual void CalculateLayoutInputHorizontal() { }

        public virtual void CalculateLayoutInputVertical() { }

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();
    }
}
