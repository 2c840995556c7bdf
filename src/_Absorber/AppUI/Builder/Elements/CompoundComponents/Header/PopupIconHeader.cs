/*
 * Base header that holds only a styled icon, whose look is chosen through HeaderType by swapping
 * one style class on it.
 */
using _Absorber.AppUI.Builder.Elements.Visual;
using _Absorber.AppUI.Utility.Element;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.CompoundComponents.Header
{
    [UxmlElement]
    public partial class PopupIconHeader : VisualElement
    {
        protected readonly IconElement Icon = new();
        private StyleEntry _iconType;
        private StyleEntry _headerType;
        
        [UxmlAttribute]
        public StyleEntry HeaderType
        {
            // Reports the info icon when nothing was set, though no class is applied to Icon until
            // the setter runs.
            get => _headerType ?? Sprite_Feedback.FeedbackInfo;
            set
            {
                // Returning on an equal value avoids removing and re-adding the same class.
                if(_headerType == value) return;
                if(_headerType != null) Icon.RemoveClass(_headerType);
                Icon.AddClass(value);
                _headerType = value;
            }
        }
        
        public PopupIconHeader()
        {
            this.AddClass(Style_Headers.HeaderRoot);
            this.AddChildren(Icon);
        }
    }
}
