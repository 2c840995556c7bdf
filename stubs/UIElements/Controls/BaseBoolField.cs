// Stand-in for Unity's UnityEngine.UIElements.BaseBoolField (UI Toolkit): a labelled boolean field toggled by clicks on it.
namespace UnityEngine.UIElements
{
    public abstract class BaseBoolField : BaseField<bool>
    {
        protected Label m_Label;
        protected readonly VisualElement m_CheckMark;
        private Clickable m_Clickable;

        protected BaseBoolField(string label) : base(label, null)
        {
            AddToClassList(Toggle.noTextVariantUssClassName);
            visualInput = new VisualElement { pickingMode = PickingMode.Ignore };
            visualInput.AddToClassList(Toggle.inputUssClassName);
            m_CheckMark = new VisualElement { name = "unity-checkmark", pickingMode = PickingMode.Ignore };
            visualInput.Add(m_CheckMark);
            visualInput.pickingMode = PickingMode.Position;
            m_Clickable = new Clickable(OnClickEvent);
            this.AddManipulator(m_Clickable);
            RegisterCallback<NavigationSubmitEvent>(e => ToggleValue());
        }

        public bool toggleOnLabelClick { get; set; } = true;

        public string text
        {
            get => m_Label?.text;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    m_Label?.RemoveFromHierarchy();
                    m_Label = null;
                    AddToClassList(Toggle.noTextVariantUssClassName);
                    return;
                }
                if (m_Label == null)
                {
                    m_Label = new Label { pickingMode = PickingMode.Ignore };
                    m_Label.AddToClassList(Toggle.textUssClassName);
                    visualInput.Add(m_Label);
                    RemoveFromClassList(Toggle.noTextVariantUssClassName);
                }
                m_Label.text = value;
            }
        }

        private void OnClickEvent(EventBase evt)
        {
            if (!toggleOnLabelClick && evt?.target == labelElement)
                return;
            ToggleValue();
        }

        protected virtual void ToggleValue()
        {
            value = !value;
        }

        public override void SetValueWithoutNotify(bool newValue)
        {
            base.SetValueWithoutNotify(newValue);
            if (newValue)
                visualInput?.pseudoCheckedAdd();
            else
                visualInput?.pseudoCheckedRemove();
        }
    }
}
