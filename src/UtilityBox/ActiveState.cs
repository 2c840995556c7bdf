namespace UtilityBox
{
    /// <summary>
    /// The state a target object is set to: active or inactive.
    /// </summary>
    public enum ActiveState
    {
        Activate,
        Deactivate
    }
}
