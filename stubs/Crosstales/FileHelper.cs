// Stand-in for Crosstales Common's Crosstales.Common.Util.FileHelper (utility library of the Crosstales plug-ins): ShowPath would open the system file manager; there is no desktop shell here.
using System.IO;
using UnityEngine;

namespace Crosstales.Common.Util
{
    public static class FileHelper
    {
        /// <summary>Would reveal the folder or file in the system file manager. Only the path is checked; nothing is opened.</summary>
        public static void ShowPath(string path)
        {
            if (string.IsNullOrEmpty(path) || (!File.Exists(path) && !Directory.Exists(path)))
                Debug.LogWarning($"Path to show does not exist: '{path}'");
        }
    }
}
