/*
 * Asset that holds the file browser's prefabs and category icons. GetIcons builds a
 * category-to-texture map that starts with DefaultIcon for enum values 0 through 14, then applies
 * the overrides from ExtensionIcons.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Utilities.FileUtils;
using UnityEngine;

namespace CalriNia.ARES.Systems.FileBrowser
{
    [CreateAssetMenu(menuName = "CalriNia/ARES/Systems/File Browser/File Browser GUI Profile",
        fileName = "FileBrowserGUIProfile", order = 5)]
    public class FileBrowserGUIProfile : BaseCalnoDexGUIProfile
    {
        public GameObject BrowserBase;
        public GameObject PathText;
        [SerializeField] public List<ExtensionIcon> ExtensionIcons = new List<ExtensionIcon>();
        [SerializeField] public Texture2D DefaultIcon;

        public Dictionary<FileCategory, Texture2D> GetIcons()
        {
            Dictionary<FileCategory, Texture2D> icons = new Dictionary<FileCategory, Texture2D>();
            // The casts fill in integer values 0 to 14 whether or not FileCategory names each of
            // them.
            for (int i = 0; i < 15; i++)
            {
                icons.Add((FileCategory) i, DefaultIcon);
            }

            foreach (ExtensionIcon icon in ExtensionIcons)
            {
                // Because this is an indexer assignment, a later entry for the same category
                // replaces an earlier one. A category outside 0 to 14 is added rather than
                // throwing.
                icons[icon.Extension] = icon.Icon;
            }

            return icons;
        }

        [System.Serializable]
        public class ExtensionIcon
        {
            public FileCategory Extension;
            public Texture2D Icon;
        }
    }
}
