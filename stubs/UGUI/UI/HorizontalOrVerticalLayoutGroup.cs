// Stand-in for Unity's UnityEngine.UI.HorizontalOrVerticalLayoutGroup (uGUI): layout group options shared by the horizontal and vertical groups.
namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
        public bool childScaleWidth { get; set; }
        public bool childScaleHeight { get; set; }
        public bool reverseArrangement { get; set; }

        public override void SetLayoutHorizontal() { }

        public override void SetLayoutVertical() { }
    }
}
