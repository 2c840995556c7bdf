using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// Callbacks raised by a bookmark list item, each passing that item's ICalriNiaFileIOBase entry.
    /// </summary>
    public class BookmarkBrowserListItemActions : CalriNiaScrollableListActionsContainer
    {
        /// <summary>
        /// Action which triggers removing a bookmark from the bookmark list.
        /// </summary>
        public Action<ICalriNiaFileIOBase> OnRemovedBookmarked;

        /// <summary>
        /// Action which triggers when a bookmaked item has been opened.
        /// </summary>
        public Action<ICalriNiaFileIOBase> OnBookmarkedOpen;
    }
}
