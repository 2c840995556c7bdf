using System;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileUtils;
using UnityEngine;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// One entry of the file browser list: the file or folder with the icon, extension, size and
    /// date that the list shows and sorts by.
    /// </summary>
    public class FileBrowserListItemContainer
    {
        public ICalriNiaFileIOBase FileIOElement;
        public Material IconMaterial;
        public bool IsParentFolder;
        public string FileExtension;
        public FileCategory fileCategory;
        public long FileSize;
        public DateTime FileDate;
        public bool IsMultipleFileToggle;
    }
}
