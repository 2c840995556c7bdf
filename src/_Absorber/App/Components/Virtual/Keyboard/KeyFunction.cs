namespace _Absorber.App.Components.Virtual.Keyboard
{
    /// <summary>
    /// What a virtual key does besides typing; Nothing marks a key that only types its value.
    /// </summary>
    public enum KeyFunction
    {
        Nothing,
        Shift,
        Backspace,
        Delete,
        Enter,
        Escape,
        CaretLeft,
        CaretRight,
        LanguageChange
    }
}
