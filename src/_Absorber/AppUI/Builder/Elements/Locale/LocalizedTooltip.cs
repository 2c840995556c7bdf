using _Absorber.AppUI.Builder.Manipulators;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Locale
{
    /// <summary>
    /// Invisible anchor that gives its parent a hover tooltip: while it is on a panel, its parent
    /// carries a <see cref="TooltipManipulator"/> showing <see cref="LocalizedText"/>.
    /// </summary>
    [UxmlElement]
    public partial class LocalizedTooltip : VisualElement, ILocalizedStringVisualElement
    {
        private LocalizedString _localizedText = new();
        private VisualElement _owner;
        private TooltipManipulator _manipulator;

        /// <summary>
        /// The manipulator shows this string itself, so changes to its arguments show on the next
        /// hover; assigning another string moves the tooltip to it.
        /// </summary>
        [UxmlAttribute]
        public LocalizedString LocalizedText
        {
            get => _localizedText;
            set
            {
                _localizedText = value;
                if (_owner != null) AttachToOwner(_owner);
            }
        }

        public LocalizedTooltip()
        {
            // Takes no pointer events and no room in the parent's layout.
            this.SetPickingMode(PickingMode.Ignore).AbsolutePosition();

            RegisterCallback<AttachToPanelEvent>(OnAttachToPanel);
            RegisterCallback<DetachFromPanelEvent>(OnDetachFromPanel);
        }

        private void OnAttachToPanel(AttachToPanelEvent evt)
        {
            if (parent != null) AttachToOwner(parent);
        }

        private void OnDetachFromPanel(DetachFromPanelEvent evt)
        {
            DetachFromOwner();
        }

        private void AttachToOwner(VisualElement owner)
        {
            DetachFromOwner();
            _owner = owner;
            _manipulator = new TooltipManipulator(owner, _localizedText);
            owner.AddManipulator(_manipulator);
        }

        private void DetachFromOwner()
        {
            if (_owner != null && _manipulator != null)
            {
                _owner.RemoveManipulator(_manipulator);
            }

            _owner = null;
            _manipulator = null;
        }
    }
}
