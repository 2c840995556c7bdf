namespace _Absorber.Core.Utility.Platform
{
    /// <summary>
    /// What the app asks of the operating system: the window title and the folders that
    /// screenshots and recordings are saved to.
    /// </summary>
    public interface IPlatformFunctions
    {
        void SetWindowName(string name);

        string GetPictureDirectory();

        string GetRecordingDirectory();
    }
}
