namespace CalriNia.VeldeLin.Utilities.Enums
{
    /// <summary>
    /// GUI windows named by their element type; the window controllers take their window name
    /// from the member name.
    /// </summary>
    public enum CalriNiaGUIElementType
    {
        ContentCreationWindow,
    }
}
