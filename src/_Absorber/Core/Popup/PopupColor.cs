/*
 * Popup colours; Gray is zero and the default.
 */
namespace _Absorber.Core.Popup
{
    public enum PopupColor
    {
        Gray,
        Red,
        Green,
    }
}
