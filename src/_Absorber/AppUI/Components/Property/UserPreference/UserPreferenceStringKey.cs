namespace _Absorber.AppUI.Components.Property.UserPreference
{
    /// <summary>
    /// Keys of the text preferences held by <see cref="UserPreferenceStrings"/>; none is stored yet.
    /// </summary>
    public enum UserPreferenceStringKey
    {
    }
}
