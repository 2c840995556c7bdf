using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// Callbacks of a file browser row: the entry was picked, or its tick box was changed.
    /// </summary>
    public class FileBrowserListItemActions : CalriNiaScrollableListActionsContainer
    {
        public Action<ICalriNiaFileIOBase> OnFileIOElementSelect;

        public Action<bool, ICalriNiaFileIOBase> OnFileIOElementChecked;
    }
}
