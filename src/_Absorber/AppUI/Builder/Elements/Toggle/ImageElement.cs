/*
 * A plain element that displays a sprite as its image; the parameterless constructor lets UXML
 * create it empty. The sprite constructor uses Unity's object truth test, so a null or destroyed
 * sprite leaves it blank.
 */
using _Absorber.AppUI.Utility.Element;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Toggle
{
    [UxmlElement]
    public partial class ImageElement : VisualElement
    {
        public ImageElement()
        {
        }

        public ImageElement(Sprite image)
        {
            if (image)
                this.SetImageFromSprite(image);
        }

        public void SetImage(Sprite image) { this.SetImageFromSprite(image); }
    }
}
