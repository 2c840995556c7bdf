/*
 * An icon whose image comes from one of two sources that exclude each other: a sprite written to
 * the inline background image, or a style class that supplies the image. SetImage clears any
 * class, and SetImageClass clears any sprite, so only one source is active at a time. Both setters
 * return the element so calls can be chained.
 */
using System;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Visual
{
    [UxmlElement]
    public partial class IconElement : VisualElement, IDisposable
    {
        StyleEntry _iconClass;
        Sprite _icon;

        [UxmlAttribute, UsedImplicitly]
        public Sprite IconSprite {
            get { return _icon; }
            set { SetImage(value); }
        }
        public IconElement()
        {
            this.AddClass(Style_Icon.IconRoot);
        }
        [UsedImplicitly]
        public IconElement SetImage(Sprite sprite)
        {
            // Removing the class first keeps it from drawing under the sprite or showing after the
            // sprite is cleared.
            if (_iconClass != null)
            {
                this.RemoveClass(_iconClass);
                _iconClass = null;
            }
            _icon = sprite;
            if (sprite != null)
                this.SetImageFromSprite(sprite);
            else
                style.backgroundImage = new StyleBackground(StyleKeyword.Null);
            return this;
        }
        
        [UsedImplicitly]
        public IconElement SetImageClass(StyleEntry iconClass)
        {
            // The sprite is cleared before the duplicate check, so a call with the current class
            // still removes any sprite.
            if(_icon != null) 
            {
                style.backgroundImage = new StyleBackground(StyleKeyword.Null);
                _icon = null;
            }
            // Skips removing and re-adding the class when it is already applied.
            if(_iconClass == iconClass)
                return this;
            if(_iconClass != null)
                this.RemoveClass(_iconClass);
            _iconClass = iconClass;
            if(_iconClass != null)
                this.AddClass(_iconClass);
            return this;
        }
        
        
        /// <summary>
        /// Releases only the sprite reference; the style class and the inline background stay as
        /// they are.
        /// </summary>
        public void Dispose() {
            _icon = null;
        }
    }
}
