namespace _Absorber.App.Components.Virtual.Keyboard
{
    /// <summary>
    /// The shift state of the virtual keyboard, stepped through in this order by the shift key:
    /// None, Modified (shift for the next typed key), Locked (caps lock), then back to None.
    /// </summary>
    public enum ModifierState
    {
        None,
        Modified,
        Locked
    }
}
