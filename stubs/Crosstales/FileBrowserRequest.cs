// Stand-in for the native dialogs of Crosstales File Browser (file dialog plug-in): what a dialog asked for, handed to whoever answers it (the host or a test).
namespace Crosstales.FB
{
    public sealed class FileBrowserRequest
    {
        public bool IsSave { get; internal set; }
        public string Title { get; internal set; }
        public string Directory { get; internal set; }
        public string DefaultName { get; internal set; }
        public string[] Extensions { get; internal set; }
    }
}
