// Stand-in for Unity's UnityEngine.UIElements.Foldout (UI Toolkit): a toggle header that shows or hides its content.
namespace UnityEngine.UIElements
{
    public class Foldout : BindableElement, INotifyValueChanged<bool>
    {
        public static readonly string ussClassName = "unity-foldout";
        public static readonly string toggleUssClassName = ussClassName + "__toggle";
        public static readonly string contentUssClassName = ussClassName + "__content";
        public static readonly string inputUssClassName = ussClassName + "__input";
        public static readonly string checkmarkUssClassName = ussClassName + "__checkmark";
        public static readonly string textUssClassName = ussClassName + "__text";

        private readonly Toggle m_Toggle;
        private readonly VisualElement m_Container;

        public Foldout()
        {
            AddToClassList(ussClassName);
            m_Toggle = new Toggle { value = true };
            m_Toggle.AddToClassList(toggleUssClassName);
            m_Toggle.RegisterValueChangedCallback(evt =>
            {
                SetValueWithoutNotify(evt.newValue);
                evt.StopPropagation();
                using (ChangeEvent<bool> e = ChangeEvent<bool>.GetPooled(evt.previousValue, evt.newValue))
                {
                    e.target = this;
                    SendEvent(e);
                }
            });
            hierarchy.Add(m_Toggle);
            m_Container = new VisualElement { name = "unity-content" };
            m_Container.AddToClassList(contentUssClassName);
            hierarchy.Add(m_Container);
            SetValueWithoutNotify(true);
        }

        public Toggle toggle => m_Toggle;

        public override VisualElement contentContainer => m_Container;

        public string text
        {
            get => m_Toggle.text;
            set => m_Toggle.text = value;
        }

        /// <summary>
        /// The open state is held only by the inner toggle. Unity also stores it as view data, so
        /// it can persist under a viewDataKey.
        /// </summary>
        public bool value
        {
            get => m_Toggle.value;
            set => m_Toggle.value = value;
        }

        public void SetValueWithoutNotify(bool newValue)
        {
            m_Toggle.SetValueWithoutNotify(newValue);
            m_Container.style.display = newValue ? DisplayStyle.Flex : DisplayStyle.None;
        }
    }
}
