/*
 * Holds the callbacks that a multimedia list item raises to close, open or delete media, each
 * receiving that item's MultimediaItemData.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    using System;
    
    public class MultimediaToolGUIActionContainer : CalriNiaScrollableListActionsContainer
    {
        public Action<MultimediaItemData> CloseMedia;
        public Action<MultimediaItemData> OpenMedia;
        public Action<MultimediaItemData> DeleteMedia;
    }
}
