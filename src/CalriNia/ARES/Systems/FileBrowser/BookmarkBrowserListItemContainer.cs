/*
 * Wraps one ICalriNiaFileIOBase entry in a plain class with a public field.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class BookmarkBrowserListItemContainer 
    {
        public ICalriNiaFileIOBase FileIOElement;
    }
}
