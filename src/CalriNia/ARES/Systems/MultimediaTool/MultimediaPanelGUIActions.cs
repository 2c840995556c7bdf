using System;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{

    /// <summary>
    /// Represents the GUI actions for the multimedia panel.
    /// </summary>
    public class MultimediaPanelGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Action to open the file browser.
        /// </summary>
        public Action<MultimediaToolGUIElement> OpenFileBrowser;

        /// <summary>
        /// Action to open the multimedia media.
        /// </summary>
        public Action<MultimediaItemData> OpenMedia;

        /// <summary>
        /// Action to close the multimedia media.
        /// </summary>
        public Action<MultimediaItemData> CloseMedia;

        /// <summary>
        /// Action to delete the multimedia media.
        /// </summary>
        public Action<MultimediaItemData> DeleteMedia;

        /// <summary>
        /// Action triggered when a multimedia player is spawned.
        /// </summary>
        public Action<MultimediaItemData> MediaPlayerSpawned;

        /// <summary>
        /// Action to initialize the browser anchor.
        /// </summary>
        public Action<List<Transform>> InitBrowserAnchor;

        /// <summary>
        /// Action to delete all multimedia objects.
        /// </summary>
        public Action DeleteAllMedia;
    }
}
