/*
 * An icon button that puts the close-action icon class on itself when it is constructed.
 */
namespace _Absorber.AppUI.Builder.Elements.Buttons
{
    [UnityEngine.UIElements.UxmlElement]
    public partial class CloseButtonElement : IconButton
    {
        public CloseButtonElement() { SetIconImageClass(Sprite_Actions.ActionsClose); }
    }
}
