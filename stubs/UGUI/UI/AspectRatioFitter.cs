// Stand-in for Unity's UnityEngine.UI.AspectRatioFitter (uGUI): keeps its rect at an aspect ratio (no layout is computed).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class AspectRatioFitter : UIBehaviour
    {
        public enum AspectMode
        {
            None,
            WidthControlsHeight,
            HeightControlsWidth,
            FitInParent,
            EnvelopeParent
        }

        public AspectMode aspectMode { get; set; } = AspectMode.None;

        public float aspectRatio { get; set; } = 1f;
    }
}
