// Stand-in for Crosstales File Browser's Crosstales.FB.FileBrowser (file dialog plug-in): no native dialog; each dialog is answered by Answer (set by the host or a test), else cancelled.
using System;
using System.IO;
using Crosstales.Common.Util;
using UnityEngine.Events;

namespace Crosstales.FB
{
    public class FileBrowser : Singleton<FileBrowser>
    {
        /// <summary>(selected, first path, all paths joined by ';').</summary>
        public UnityEvent<bool, string, string> OnOpenFilesCompleted = new UnityEvent<bool, string, string>();

        /// <summary>(selected, path).</summary>
        public UnityEvent<bool, string> OnSaveFileCompleted = new UnityEvent<bool, string>();

        /// <summary>Chooses the paths for a dialog. Null, or an empty result, means the user cancelled.</summary>
        public static Func<FileBrowserRequest, string[]> Answer { get; set; }

        private static string[] Ask(FileBrowserRequest request) => Answer?.Invoke(request) ?? Array.Empty<string>();

        public void OpenSingleFileAsync(params string[] extensions)
        {
            var paths = Ask(new FileBrowserRequest { Title = "Open file", Directory = string.Empty, Extensions = extensions ?? Array.Empty<string>() });
            var selected = paths.Length > 0 && !string.IsNullOrEmpty(paths[0]);
            OnOpenFilesCompleted.Invoke(selected, selected ? paths[0] : string.Empty, selected ? string.Join(";", paths) : string.Empty);
        }

        public void SaveFileAsync(string title, string directory, string defaultName, params string[] extensions)
        {
            var paths = Ask(new FileBrowserRequest { IsSave = true, Title = title, Directory = directory, DefaultName = defaultName, Extensions = extensions ?? Array.Empty<string>() });
            var selected = paths.Length > 0 && !string.IsNullOrEmpty(paths[0]);
            var path = selected ? paths[0] : string.Empty;
            if (selected && string.IsNullOrEmpty(Path.GetExtension(path)) && extensions is { Length: > 0 })
                path += "." + extensions[0];
            OnSaveFileCompleted.Invoke(selected, path);
        }
    }
}
