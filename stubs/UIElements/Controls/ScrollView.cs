// Stand-in for Unity's UnityEngine.UIElements.ScrollView (UI Toolkit): a scrollable area; children go into its content container.
namespace UnityEngine.UIElements
{
    public class ScrollView : VisualElement
    {
        public static readonly string ussClassName = "unity-scroll-view";
        public static readonly string viewportUssClassName = ussClassName + "__content-viewport";
        public static readonly string contentUssClassName = ussClassName + "__content-container";
        public static readonly string hScrollerUssClassName = ussClassName + "__horizontal-scroller";
        public static readonly string vScrollerUssClassName = ussClassName + "__vertical-scroller";
        public static readonly string verticalVariantUssClassName = ussClassName + "--vertical";
        public static readonly string horizontalVariantUssClassName = ussClassName + "--horizontal";
        public static readonly string verticalHorizontalVariantUssClassName = ussClassName + "--vertical-horizontal";

        private readonly VisualElement m_ContentContainer;
        private ScrollViewMode m_Mode;

        public ScrollView() : this(ScrollViewMode.Vertical) { }

        public ScrollView(ScrollViewMode scrollViewMode)
        {
            AddToClassList(ussClassName);
            contentViewport = new VisualElement { name = "unity-content-viewport" };
            contentViewport.AddToClassList(viewportUssClassName);
            hierarchy.Add(contentViewport);
            m_ContentContainer = new VisualElement { name = "unity-content-container", pickingMode = PickingMode.Ignore };
            m_ContentContainer.AddToClassList(contentUssClassName);
            contentViewport.Add(m_ContentContainer);
            horizontalScroller = new Scroller(0f, 100f, v => scrollOffset = new Vector2(v, scrollOffset.y), SliderDirection.Horizontal) { name = "unity-horizontal-scroller" };
            horizontalScroller.AddToClassList(hScrollerUssClassName);
            hierarchy.Add(horizontalScroller);
            verticalScroller = new Scroller(0f, 100f, v => scrollOffset = new Vector2(scrollOffset.x, v), SliderDirection.Vertical) { name = "unity-vertical-scroller" };
            verticalScroller.AddToClassList(vScrollerUssClassName);
            hierarchy.Add(verticalScroller);
            mode = scrollViewMode;
        }

        public override VisualElement contentContainer => m_ContentContainer;

        public VisualElement contentViewport { get; }

        public Scroller horizontalScroller { get; }

        public Scroller verticalScroller { get; }

        public ScrollViewMode mode
        {
            get => m_Mode;
            set
            {
                m_Mode = value;
                EnableInClassList(verticalVariantUssClassName, value == ScrollViewMode.Vertical);
                EnableInClassList(horizontalVariantUssClassName, value == ScrollViewMode.Horizontal);
                EnableInClassList(verticalHorizontalVariantUssClassName, value == ScrollViewMode.VerticalAndHorizontal);
            }
        }

        public ScrollerVisibility horizontalScrollerVisibility { get; set; }

        public ScrollerVisibility verticalScrollerVisibility { get; set; }

        public TouchScrollBehavior touchScrollBehavior { get; set; } = TouchScrollBehavior.Clamped;

        public float elasticity { get; set; } = 0.1f;

        public float scrollDecelerationRate { get; set; } = 0.135f;

        public float horizontalPageSize { get; set; } = -1f;

        public float verticalPageSize { get; set; } = -1f;

        public float mouseWheelScrollSize { get; set; } = 18f;

        /// <summary>
        /// Only stored in this stub; in Unity setting scrollOffset also moves both scrollers and
        /// the content.
        /// </summary>
        public Vector2 scrollOffset { get; set; }

        public void ScrollTo(VisualElement child)
        {
            // Returns quietly on a null child or one outside the content container; Unity throws
            // ArgumentNullException or ArgumentException instead.
            if (child == null || !m_ContentContainer.Contains(child))
                return;
            Vector2 p = child.ChangeCoordinatesTo(m_ContentContainer, Vector2.zero);
            scrollOffset = new Vector2(mode == ScrollViewMode.Vertical ? scrollOffset.x : p.x, mode == ScrollViewMode.Horizontal ? scrollOffset.y : p.y);
        }

        [System.Serializable]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            public override object CreateInstance() => new ScrollView();
        }
    }
}
