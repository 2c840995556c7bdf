namespace _Absorber.Core.Services.IO
{
    /// <summary>
    /// Saves an external vector layer's edits to the place its ExternalSaveProvider names.
    /// </summary>
    public interface IExternalSaveProvider : Definition.IServiceProvider
    {
    }
}
