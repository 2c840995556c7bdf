using System;
using System.IO;
using UnityEngine;

namespace _Absorber.Core.Utility.Platform
{
    /// <summary>
    /// Platform functions of a desktop player: pictures and recordings go to the user's Pictures
    /// and Videos folders (under the app's data folder where the system has none); the window
    /// name is kept for the player window.
    /// </summary>
    public class StandalonePlatformFunctions : IPlatformFunctions
    {
        public string WindowName { get; private set; }

        public void SetWindowName(string name)
        {
            WindowName = name;
        }

        public string GetPictureDirectory()
        {
            return UserFolder(Environment.SpecialFolder.MyPictures, "Pictures");
        }

        public string GetRecordingDirectory()
        {
            return UserFolder(Environment.SpecialFolder.MyVideos, "Recordings");
        }

        private static string UserFolder(Environment.SpecialFolder folder, string fallbackName)
        {
            string path = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(path))
                path = Path.Combine(Application.persistentDataPath, fallbackName);
            return path;
        }
    }
}
