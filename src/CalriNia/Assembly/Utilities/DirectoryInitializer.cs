/*
 * Builds a folder path under a system special folder and creates that folder on construction if it
 * is missing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace CalriNia.Assembly.Utilities
{
    public class DirectoryInitializer
    {
        public DirectoryInitializer(Environment.SpecialFolder specialFolder, string folderName, string[] preFolders = null)
        {
            FolderName = folderName;
            string preFolder = "";
            // For example, preFolders {"A","B"} with folderName "C" gives <special folder>/A/B/C;
            // with no pre-folders, Path.Combine drops the empty segment.
            if (preFolders?.Any() is true) preFolder = Path.Combine(preFolders);
            DirectoryPath = Path.Combine(Environment.GetFolderPath(specialFolder), preFolder, folderName);

            if (!Directory.Exists(DirectoryPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(DirectoryPath);
            }
        }

        [field: SerializeField]
        public string DirectoryPath { get; private set; }

        public string FolderName = "";
    }
}
