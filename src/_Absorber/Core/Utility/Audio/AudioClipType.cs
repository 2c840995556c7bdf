/*
 * Names the sound effects by member. Members take implicit values from zero in declaration order,
 * so inserting one mid-list renumbers every later member wherever those numbers are stored.
 */
namespace _Absorber.Core.Utility.Audio
{
    /// <summary>
    /// Sound effects looked up in StaticAudioClipLookup.
    /// </summary>
    public enum AudioClipType
    {
        Click,
        CancelButtonClick,
        UI,
        Menu,
        MenuOpened,
        MenuClosed,
        MenuDeleted,
        Close,
        SelectItem,
        RemoveItem,
        Delete,
        DeleteUiElement,
        PlaceUiElement,
        DragStart,
        DragEnd,
        AssetTrashed,
        AttachDeviceNew,
        RemoveDevice,
        SelectItem1,
        SelectItem2,
        UI_MouseOverCannot
    }
}
