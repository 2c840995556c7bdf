// Stand-in for StandaloneFileBrowser's native dialogs (file dialog plug-in): what a dialog asked for, handed to whoever answers it (the host or a test).
namespace SFB
{
    public enum DialogKind
    {
        OpenFile,
        OpenFolder,
        SaveFile
    }

    public sealed class DialogRequest
    {
        public DialogKind Kind { get; internal set; }
        public string Title { get; internal set; }
        public string Directory { get; internal set; }
        public string DefaultName { get; internal set; }
        public string[] Extensions { get; internal set; }
        public bool Multiselect { get; internal set; }
    }
}
