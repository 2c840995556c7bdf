/*
 * How long a popup stays, ordered from Short at zero to Forever.
 */
namespace _Absorber.Core.Popup
{
    public enum PopupDuration
    {
        Short,
        Regular,
        Long,
        Forever
    }
}
