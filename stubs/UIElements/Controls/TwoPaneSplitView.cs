// Stand-in for Unity's UnityEngine.UIElements.TwoPaneSplitView (UI Toolkit): two children, one of fixed size, separated by a draggable line.
namespace UnityEngine.UIElements
{
    public class TwoPaneSplitView : VisualElement
    {
        private static readonly string s_UssClassName = "unity-two-pane-split-view";
        private static readonly string s_ContentContainerClassName = "unity-two-pane-split-view__content-container";
        private static readonly string s_HandleDragLineAnchorClassName = "unity-two-pane-split-view__dragline-anchor";

        private readonly VisualElement m_Content;
        private readonly VisualElement m_DragLineAnchor;
        private TwoPaneSplitViewOrientation m_Orientation;

        public TwoPaneSplitView() : this(0, 10f, TwoPaneSplitViewOrientation.Horizontal) { }

        public TwoPaneSplitView(int fixedPaneIndex, float fixedPaneStartDimension, TwoPaneSplitViewOrientation orientation)
        {
            AddToClassList(s_UssClassName);
            m_Content = new VisualElement { name = "unity-content-container" };
            m_Content.AddToClassList(s_ContentContainerClassName);
            hierarchy.Add(m_Content);
            // Here nothing is attached to this anchor, so the line cannot be dragged. In Unity,
            // dragging it resizes the fixed pane.
            m_DragLineAnchor = new VisualElement { name = "unity-dragline-anchor" };
            m_DragLineAnchor.AddToClassList(s_HandleDragLineAnchorClassName);
            hierarchy.Add(m_DragLineAnchor);
            this.fixedPaneIndex = fixedPaneIndex;
            fixedPaneInitialDimension = fixedPaneStartDimension;
            this.orientation = orientation;
        }

        public override VisualElement contentContainer => m_Content;

        public VisualElement fixedPane => m_Content.childCount > fixedPaneIndex ? m_Content[fixedPaneIndex] : null;

        public VisualElement flexedPane => m_Content.childCount > 1 - fixedPaneIndex ? m_Content[1 - fixedPaneIndex] : null;

        public int fixedPaneIndex { get; set; }

        /// <summary>
        /// Here the value is only stored and is never applied to the fixed pane's size. Unity gives
        /// the fixed pane this starting width or height, depending on orientation.
        /// </summary>
        public float fixedPaneInitialDimension { get; set; }

        public TwoPaneSplitViewOrientation orientation
        {
            get => m_Orientation;
            set
            {
                m_Orientation = value;
                m_Content.style.flexDirection = value == TwoPaneSplitViewOrientation.Horizontal ? FlexDirection.Row : FlexDirection.Column;
            }
        }

        public void CollapseChild(int index)
        {
            if (index >= 0 && index < m_Content.childCount)
                m_Content[index].style.display = DisplayStyle.None;
        }

        public void UnCollapse()
        {
            foreach (VisualElement child in m_Content.Children())
                child.style.display = StyleKeyword.Null;
        }
    }
}
