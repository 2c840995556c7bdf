namespace _Absorber.App.Components.Virtual.Keyboard
{
    /// <summary>
    /// The virtual keyboard layouts an input field can ask for; None means no layout is shown.
    /// </summary>
    public enum KeyboardLayouts
    {
        None,
        Full,
        Small,
        Keyboard_Numpad
    }
}
