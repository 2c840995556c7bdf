/*
 * Contract for the file browser's controller. It exposes its GUI element and switches the
 * local-drive toggle and the other source toggle. It also shows a directory's contents through a
 * list of filters for one file category, optionally with directory switching turned off.
 */
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileUtils;

namespace CalriNia.ARES.Systems.FileBrowser
{
    /// <summary>
    /// GUI controller of the file browser.
    /// </summary>
    public interface IFileBrowserGUIController : IGuiController
    {
        FileBrowserGuiElement FileBrowserGuiElement { get; }
        void SetLocalDriveToggled(bool isToggled);
        void SetOmniverseToggleEnabled(bool isEnabled);
        void SetOmniverseToggled(bool isToggled);
        void UpdateDirectory(ICalriNiaDirectory directory, List<ICalriNiaDirectoryContentFilter> filters,
            bool disableSwitchDirectories, FileCategory fileCategory);
    }
}
