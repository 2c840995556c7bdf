/*
 * Holds the callbacks a scene list item uses. Delete takes a flag that selects confirmation; the
 * others act on one file or report the metadata, the sharing permission and the auto toggles.
 */
using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneViewListItemActions : CalriNiaScrollableListActionsContainer
    {
        public Action<SceneFileInfo, bool> Delete;
        public Action<SceneFileInfo> Cancel;
        public Action<SceneFileInfo> Share;
        public Action<SceneFileInfo> Unshare;
        public Action<SceneFileInfo> Receive;
        public Func<SceneFileInfoMetaDataInformation> GetMetaDataInformation;
        public Func<bool> ShareAllowed;
        public Func<bool> IsAutoShareFilesActive;
        public Func<bool> IsAutoGetSharedFilesActive;
    }
}
