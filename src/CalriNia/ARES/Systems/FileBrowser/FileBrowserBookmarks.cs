/*
 * Keeps up to three folder bookmarks per browser mode, local or Omniverse, stored as string
 * settings in one category with three key slots per mode. OmniverseFileBrowserOpen loads the
 * stored paths, turns the active mode's paths into directory objects, and fills the scrollable
 * list. UpdateDirectory records the shown directory and sets the toggle. The toggle and the list
 * item actions edit CurrentBookmarkedContent, redraw the list, rebuild
 * _currentBookmarkedDirectoryList and write all three slots of the active mode back to settings.
 * Both the toggle and the remove action compare against the directory last passed to
 * UpdateDirectory, so that call should come first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using UnityEngine;
using Zenject;
using System.Linq;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.Omniverse;
using Sirenix.Utilities;
using UtilityBox;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class FileBrowserBookmarks :  MonoBehaviour
    {
        [SerializeField] 
        private FileBrowserGuiElement _fileBrowserGuiElement;

        [SerializeField] 
        private GlobalGUI.ScrollableLists.AresScrollableList _bookmarkedScrollableList;

        [SerializeField] 
        private CalriNiaAction _bookmarkedToggle;

        [Inject]
        private SettingsManager _settingsManager;
        [Inject]
        private readonly LazyInject<OmniverseConnector> _omniverseConnector;

        /// <summary>
        /// Containers shown in the list, in display order; new bookmarks are appended at the end,
        /// so index 0 is the one dropped when the list is full.
        /// </summary>
        public List<BookmarkBrowserListItemContainer> CurrentBookmarkedContent { get; private set; } =  new List<BookmarkBrowserListItemContainer>();
        /// <summary>
        /// Wraps the directory last passed to UpdateDirectory; the toggle bookmarks this exact
        /// container.
        /// </summary>
        private BookmarkBrowserListItemContainer _currentContainer;
        private List<ICalriNiaDirectory> _currentBookmarkedDirectoryList = new List<ICalriNiaDirectory>();
        private bool _isCurrentDirectoryBookmarked;
        /// <summary>
        /// Assigned on each OmniverseFileBrowserOpen call and read when stored paths are loaded.
        /// </summary>
        private ICalnoDexSettingsProvider _settingsService;
        private List<string> _currentLocalBookmarkedPaths = new List<string>();
        private List<string> _currentOmniBookmarkedPaths = new List<string>();
        /// <summary>
        /// Chooses both which path list is shown and which key slots SavePaths writes.
        /// </summary>
        private bool _isOmniverseBrowserOpen;
        private const string CATEGORY_NAME = "Bookmarks";
        private const string ENTRY1_KEY = "LocalEntry1";
        private const string ENTRY2_KEY = "LocalEntry3";
        private const string ENTRY3_KEY = "LocalEntry2";
        private const string ENTRY4_KEY = "OmniEntry1";
        private const string ENTRY5_KEY = "OmniEntry2";
        private const string ENTRY6_KEY = "OmniEntry3";

        /// <summary>
        /// Removes the handler that OmniverseFileBrowserOpen may have added.
        /// </summary>
        private void OnDestroy()
        {
            _settingsManager.SettingsInitialized -= SettingsManager_SettingsInitialized;
        }

        public void OmniverseFileBrowserOpen(bool isOpen)
        {
            if (_bookmarkedToggle)
            {
                _bookmarkedToggle.SetAction(OnBookmarkButtonPressed);
            }
            _settingsService = CalnoDex.ApplicationSettingsProvider;

            // When settings are already loaded the paths are read at once. Otherwise the handler
            // is subscribed, and the lists built below use whatever paths were loaded earlier,
            // possibly none.
            if (_settingsService.IsInitialized)
            {
                SettingsManager_SettingsInitialized();
            }
            else
            {
                _settingsManager.SettingsInitialized += SettingsManager_SettingsInitialized;
            }

            _isOmniverseBrowserOpen = isOpen;
            // Cleared first so ScrollViewBookmarkedInit does not append to the previous mode's
            // containers.
            CurrentBookmarkedContent?.Clear();
            _currentBookmarkedDirectoryList?.Clear();

            if (_isOmniverseBrowserOpen)
            {
                _currentBookmarkedDirectoryList = PathsToOmniverseDirectory();
            }
            else
            {
                _currentBookmarkedDirectoryList = PathsToLocalDirectory();
            }

            ScrollViewBookmarkedInit();
        }

        private List<ICalriNiaDirectory> PathsToLocalDirectory()
        {
            var currentBookmarkedDirectoryList = new List<ICalriNiaDirectory>();
            // Walks backwards so RemoveAt does not shift the entries still to be checked. Paths
            // starting with "root" skip the disk check, and missing folders are dropped only in
            // memory until the next save.
            for (var i = _currentLocalBookmarkedPaths.Count - 1; i >= 0; i--)
            {
                if (!_currentLocalBookmarkedPaths[i].StartsWith("root") && !Directory.Exists(_currentLocalBookmarkedPaths[i]))
                {
                    _currentLocalBookmarkedPaths.RemoveAt(i);
                }
            }
            
            foreach (var path in _currentLocalBookmarkedPaths)
            {
                // Unused slots are saved as empty strings, and this check skips them.
                if (!path.IsNullOrEmpty())
                {
                    if (path.StartsWith("root"))
                    {
                        currentBookmarkedDirectoryList.Add(new CalriNia.Services.FileIOService.CalriNiaDirectory(path,true,true));
                    }
                    else
                    {
                        currentBookmarkedDirectoryList.Add(new CalriNia.Services.FileIOService.CalriNiaDirectory(path,false,false));
                    }
                }
            }

            return currentBookmarkedDirectoryList;
        }
        private List<ICalriNiaDirectory> PathsToOmniverseDirectory()
        {
            // No existence check is made for Omniverse paths; each one is wrapped with the
            // connector's client and server URL.
            var omniConnector = _omniverseConnector.Value;
            var omniClient = omniConnector.Client;
            
            var currentBookmarkedDirectoryList = new List<ICalriNiaDirectory>();
            foreach (var path in _currentOmniBookmarkedPaths)
            {
                if (!path.IsNullOrEmpty())
                {
                    currentBookmarkedDirectoryList.Add(new OmniDirectory(omniClient, path,omniConnector.ServerUrl));
                }
            }

            return currentBookmarkedDirectoryList;
        }

        private void ScrollViewBookmarkedInit()
        {
            var bookmarkedActions = new BookmarkBrowserListItemActions()
            {
                OnRemovedBookmarked = OnRemovedBookmarked,
                OnBookmarkedOpen = OnOpenBookmarked,
            };
            
            _bookmarkedScrollableList.ListItemActionContainer = bookmarkedActions;
            // Empties the list first, because the early return below would otherwise leave old
            // items visible when there are no bookmarks.
            _bookmarkedScrollableList.UpdateListItems(new List<object>(),0,0);

            foreach (var directory in _currentBookmarkedDirectoryList)
            {
                var container = new BookmarkBrowserListItemContainer()
                {
                    FileIOElement = directory
                    
                };
                
                CurrentBookmarkedContent.Add(container);
            }

            if (CurrentBookmarkedContent.IsNullOrEmpty())
            {
                return;
            }
            
            var content = CurrentBookmarkedContent.ConvertAll(i => i as object);
            _bookmarkedScrollableList.UpdateListItems(content,0, CurrentBookmarkedContent.Count);
        }

        public void UpdateDirectory(ICalriNiaDirectory sentDirectory)
        {
            _currentContainer = new BookmarkBrowserListItemContainer()
            {
                FileIOElement = sentDirectory
            };
            
            // Matching is by exact FullSystemPath string equality.
            _isCurrentDirectoryBookmarked = CurrentBookmarkedContent.Any(x => x.FileIOElement.FullSystemPath == _currentContainer.FileIOElement.FullSystemPath);
            _bookmarkedToggle.SetToggledState(_isCurrentDirectoryBookmarked);
        }

        private void OnBookmarkButtonPressed()
        {
            if (_currentContainer == null)
            {
                return;
            }
            
            var directory = (ICalriNiaDirectory)_currentContainer.FileIOElement;
            if (directory == null)
            {
                return;
            }

            // Recomputed on each press, because the list may have changed through the remove
            // action since UpdateDirectory ran.
            _isCurrentDirectoryBookmarked = CurrentBookmarkedContent.Any(x => x.FileIOElement.FullSystemPath == directory.FullSystemPath);
            
            //Add bookmark
            if (!_isCurrentDirectoryBookmarked)
            {
                //Remove first item if full
                if (CurrentBookmarkedContent.Count == 3)
                {
                    var first = CurrentBookmarkedContent.First();
                    CurrentBookmarkedContent.Remove(first);
                }
                CurrentBookmarkedContent.Add(_currentContainer);
            }
            //Remove bookmark
            else
            {
                // A match is sure to exist here, because the Any check above just found one.
                var directoryToRemove = CurrentBookmarkedContent.First(x => x.FileIOElement.FullSystemPath == directory.FullSystemPath);
                CurrentBookmarkedContent.Remove(directoryToRemove);
            }
            
            //Update list
            var content = CurrentBookmarkedContent.ConvertAll(i => i as object);
            _bookmarkedScrollableList.UpdateListItems(content,0, CurrentBookmarkedContent.Count);
            
            //Update full bookmarked list after changes
            var currentDirectories =
                CurrentBookmarkedContent
                    .Select(x => x.FileIOElement as ICalriNiaDirectory)
                    .ToList();

            // Rebuilt so SavePaths writes the list as it now stands, in display order.
            _currentBookmarkedDirectoryList = new List<ICalriNiaDirectory>(currentDirectories);

            SavePaths();
        }

        private void OnOpenBookmarked(ICalriNiaFileIOBase bookmarkedItem)
        {
            // An explicit cast lets null through, which is caught below; a non-directory item
            // would throw instead.
            var calriNiaDirectory = (ICalriNiaDirectory)bookmarkedItem;
            if (calriNiaDirectory == null)
            {
                return;
            }

            _fileBrowserGuiElement.PickDirectory(calriNiaDirectory);
        }
        
        private void OnRemovedBookmarked(ICalriNiaFileIOBase bookmarkedItem)
        {
            var directory = (ICalriNiaDirectory)bookmarkedItem;
            if (directory == null)
            {
                return;
            }
            
            // Removes the first container whose path matches the clicked item.
            var directoryToRemove = CurrentBookmarkedContent.First(x => x.FileIOElement.FullSystemPath == directory.FullSystemPath);
            CurrentBookmarkedContent.Remove(directoryToRemove);
            
            var content = CurrentBookmarkedContent.ConvertAll(i => i as object);
            _bookmarkedScrollableList.UpdateListItems(content,0, CurrentBookmarkedContent.Count);

            var currentDirectories =
                CurrentBookmarkedContent
                    .Select(x => x.FileIOElement as ICalriNiaDirectory)
                    .ToList();

            _currentBookmarkedDirectoryList = new List<ICalriNiaDirectory>(currentDirectories);
            // Saves before updating the toggle, so the settings already reflect the removal.
            SavePaths();
            
            //Update bookmark button if removed directory was current directory
            if (directoryToRemove.FileIOElement.FullSystemPath == _currentContainer.FileIOElement.FullSystemPath)
            {
                _isCurrentDirectoryBookmarked = false;
                _bookmarkedToggle.SetToggledState(_isCurrentDirectoryBookmarked);
            }
        }

        private void SettingsManager_SettingsInitialized()
        {
            // Cleared so that loading again does not duplicate paths.
            _currentLocalBookmarkedPaths?.Clear();
            _currentOmniBookmarkedPaths?.Clear();
            
            foreach (var setting in _settingsService.GetParsedSettingsContainer(CATEGORY_NAME).Settings)
            {
                switch (setting.Key)
                {
                    case ENTRY1_KEY:
                    case ENTRY2_KEY:
                    case ENTRY3_KEY:
                        // Each stored value is cast to string, so a value of any other type would
                        // throw. The order of the paths follows the order of the settings
                        // container, not the key names.
                        var value = (string)setting.Value;
                        _currentLocalBookmarkedPaths.Add(value);
                        break;
                    case ENTRY4_KEY:
                    case ENTRY5_KEY:
                    case ENTRY6_KEY:
                        var omniValue = (string)setting.Value;
                        _currentOmniBookmarkedPaths.Add(omniValue);
                        break;
                }
            }
        }

        private void SavePaths()
        {
            // The target is the mode set by the last OmniverseFileBrowserOpen call, not the type
            // of the directories.
            if (_isOmniverseBrowserOpen)
            {
                SaveOmniverseFolders();
                return;
            }

            SaveLocalFolders();
        }

        private void SaveLocalFolders()
        {
            // Rebuilt alongside the saved values, so reopening in this mode shows the same paths
            // without reloading settings.
            _currentLocalBookmarkedPaths.Clear();
            
            var keys = new List<string>()
            {
                ENTRY1_KEY,
                ENTRY2_KEY,
                ENTRY3_KEY,
            };
            
            // Slots with no bookmark are written as empty strings, which overwrites stale paths.
            // For example, two bookmarks give [p1, p2, ""]. The list relies on holding at most
            // three directories.
            var paths = new List<string>()
            {
                "",
                "",
                "",
            };

            for (var i = 0; i < _currentBookmarkedDirectoryList.Count; i++)
            {
                var path = _currentBookmarkedDirectoryList[i].FullSystemPath;
                paths[i] = path;
                _currentLocalBookmarkedPaths.Add(path);
            }
            
            SaveBookmarksInSettings(keys, paths);
        }

        private void SaveOmniverseFolders()
        {
            _currentOmniBookmarkedPaths.Clear();
            
            var keys = new List<string>()
            {
                ENTRY4_KEY,
                ENTRY5_KEY,
                ENTRY6_KEY,
            };
            
            var paths = new List<string>()
            {
                "",
                "",
                "",
            };

            for (var i = 0 ; i < _currentBookmarkedDirectoryList.Count; i++)
            {
                var path = _currentBookmarkedDirectoryList[i].FullSystemPath;
                paths[i] = path;
                _currentOmniBookmarkedPaths.Add(path);
            }
            
            SaveBookmarksInSettings(keys,paths);
        }

        /// <summary>
        /// Keys and paths are paired by index. Every slot is set before one SaveAllSettings call
        /// persists them together.
        /// </summary>
        private void SaveBookmarksInSettings(List<string> keys, List<string> paths)
        {
            for (var i = 0; i < keys.Count; i++)
            {
                _settingsManager.SetSettingsValue(CATEGORY_NAME,keys[i],paths[i],typeof(string));
            }
            
            _settingsManager.SaveAllSettings();
        }
    }
}
