namespace _Absorber.Core.Services.IO
{
    /// <summary>
    /// Where an external vector layer saves its edits.
    /// </summary>
    public enum ExternalSaveProvider
    {
        None,
        Url
    }
}
