using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserManagementService;
using System.Collections.Generic;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// Callbacks the file browser GUI invokes; CalriNiaFileBrowser.SetGuiActions fills them in.
    /// </summary>
    public class FileBrowserGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Function which is called when a directory should be picked/navigated in
        /// </summary>
        public Action<ICalriNiaDirectory> PickDirectory;

        /// <summary>
        /// Function which is called when a file should be picked
        /// </summary>
        public Action<ICalriNiaFile> PickFile;
        /// <summary>
        /// Receives several files at once; each is checked and forwarded in list order.
        /// </summary>
        public Action<List<ICalriNiaFile>> PickFiles;
        /// <summary>
        /// Action which switches to the parent directory <see cref="ICalriNiaDirectory.ParentDirectory"/>
        /// </summary>
        public Action<int> SwitchDirectory;

        /// <summary>
        /// Action which sets the display to the omniverse data explorer
        /// </summary>
        public Action EnterOmniverse;

        /// <summary>
        /// Action which sets the display to the default file browser
        /// </summary>
        public Action ExitOmniverse;
    }
}
