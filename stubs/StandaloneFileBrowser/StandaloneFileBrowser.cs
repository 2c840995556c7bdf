// Stand-in for StandaloneFileBrowser's SFB.StandaloneFileBrowser (file dialog plug-in): no native dialog; each dialog is answered by Answer (set by the host or a test), else cancelled.
using System;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>Chooses the paths for a dialog. Null, or an empty result, means the user cancelled.</summary>
        public static Func<DialogRequest, string[]> Answer { get; set; }

        private static string[] Ask(DialogRequest request) => Answer?.Invoke(request) ?? Array.Empty<string>();

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect) =>
            Ask(new DialogRequest
            {
                Kind = DialogKind.OpenFile, Title = title, Directory = directory, Multiselect = multiselect,
                Extensions = string.IsNullOrEmpty(extension) ? Array.Empty<string>() : new[] { extension }
            });

        public static void OpenFilePanelAsync(string title, string directory, string extension, bool multiselect, Action<string[]> cb) =>
            cb?.Invoke(OpenFilePanel(title, directory, extension, multiselect));

        public static string[] OpenFolderPanel(string title, string directory, bool multiselect) =>
            Ask(new DialogRequest { Kind = DialogKind.OpenFolder, Title = title, Directory = directory, Multiselect = multiselect, Extensions = Array.Empty<string>() });

        public static void OpenFolderPanelAsync(string title, string directory, bool multiselect, Action<string[]> cb) =>
            cb?.Invoke(OpenFolderPanel(title, directory, multiselect));
    }
}
