namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    /// <summary>
    /// Header is 0, so an unset SettingsValueTypes field reads as Header.
    /// </summary>
    public enum SettingsValueTypes
    {
        Header,
        String,
        Int,
        Float,
        Bool,
        Vector3,
        Vector2,
        Quaternion,
        RangeInt,
        RangeFloat,
        Enumeration,
        MultiToggle,
        SwitchableMultiToggle,
        MultiEnumeration,
        Toggle,
        Custom,
        Button,
        Nothing,
        RadioListBool,
        RadioListInt,
        DateTime
    }
}
