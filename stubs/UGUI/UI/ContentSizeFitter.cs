// Stand-in for Unity's UnityEngine.UI.ContentSizeFitter (uGUI): sizes its rect to its content (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; } = FitMode.Unconstrained;

        public FitMode verticalFit { get; set; } = FitMode.Unconstrained;

        public virtual void SetLayoutHorizontal() { }

        public virtual void SetLayoutVertical() { }
    }
}
