/*
 * Defines the kinds of value a setting can hold, numbered 0 to 23, plus extra names that reuse
 * those numbers.
 */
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
        DateTime,
        Range,
        ToolCustomization_ModelSizePreset,
        ToolCustomization_Switch,
        /// <summary>
        /// Each name from here down shares an earlier member's number, so a switch cannot list
        /// both, and ToString may return either name.
        /// </summary>
        BOOL = Bool,
        CUSTOM = Custom,
        /// <summary>
        /// Both this and Custom are 15, so they compare equal.
        /// </summary>
        ToolCustomization_Button = Custom,
        ENUMERATION = Enumeration,
        HEADER = Header,
        INT = Int,
        MultipleToggle = MultiToggle,
        SwitchableMultipleToggle = SwitchableMultiToggle,
        None = Nothing,
        SingularToggle = Toggle,
        Unity_Enum = Enumeration,
        Unity_Int = Int,
        Unity_MultiEnum = MultiEnumeration,
    }
}
