/*
 * Element that shows a texture, sprite or render texture as its background, and clears the
 * background when given null. The abstract base keeps the setters protected, and the concrete
 * element exposes them publicly.
 */
namespace _Absorber.AppUI.Components.Feedbacks.TextureElement
{
    using _Absorber.AppUI.Utility.Element;
    using _Absorber.AppUI.Utility.Style;

    using UnityEngine;
    using UnityEngine.UIElements;

    public abstract class TextureElementBase : VisualElement
    {
        protected TextureElementBase()
        {
            // Every texture element gets the icon root class at construction, whichever image
            // source it later shows.
            this.AddClass(Style_Icon.IconRoot);
        }

        protected void SetCurrentTexture(Texture2D texture)
        {
            if (texture != null)
            {
                this.Background(texture);
                return;
            }

            ClearCurrentTexture();
        }

        protected void SetCurrentTexture(Sprite sprite)
        {
            if (sprite != null)
            {
                this.Background(sprite);
                return;
            }

            ClearCurrentTexture();
        }

        protected void SetCurrentTexture(RenderTexture texture)
        {
            if (texture != null)
            {
                this.Background(texture);
                return;
            }

            ClearCurrentTexture();
        }

        protected void ClearCurrentTexture()
        {
            // The None keyword removes the background image rather than leaving the last one in
            // place.
            this.Background(StyleKeyword.None);
        }
    }

    public class TextureElement : TextureElementBase
    {
        public void SetTexture(Texture2D texture) => SetCurrentTexture(texture);
        public void SetTexture(Sprite    sprite)  => SetCurrentTexture(sprite);
        public void SetTexture(RenderTexture texture) =>   SetCurrentTexture(texture);
        public void ClearTexture() =>   ClearCurrentTexture();
        
        
    }
}
