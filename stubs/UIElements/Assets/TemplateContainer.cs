// Stand-in for Unity's UnityEngine.UIElements.TemplateContainer (UI Toolkit): the root element made from a VisualTreeAsset.
namespace UnityEngine.UIElements
{
    public class TemplateContainer : BindableElement
    {
        private VisualElement m_ContentContainer;

        public TemplateContainer() : this(null) { }

        public TemplateContainer(string templateId)
        {
            this.templateId = templateId;
            m_ContentContainer = this;
        }

        public string templateId { get; private set; }

        public VisualTreeAsset templateSource { get; internal set; }

        public override VisualElement contentContainer => m_ContentContainer;

        internal void SetContentContainer(VisualElement content) => m_ContentContainer = content ?? this;
    }
}
