/*
 * Connects the multimedia panel GUI, the file browser, the player spawner and listeners of
 * MultimediaUpdated, with _multimediaToolItemsList as the shared record of every added item.
 * SetGuiActions hands the panel its callbacks, and Initialize resolves the GUI controller,
 * notification service, start directory and filter instances; both must run before any panel
 * action arrives. A file picked in the browser is checked for a duplicate URL, then gets a spawned
 * player, a list entry and a list button. Opening, closing, deleting and path changes are each
 * reported through OnMediaUpdated as a MultimediaSaveDataItem snapshot, which LoadSavedData can
 * later turn back into players.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.FileBrowser;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Utilities.FileUtils;
using CalriNia.Services.FileIOService;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// Represents a mediator for the multimedia tool GUI in the Unity application.
    /// </summary>
    public class MultimediaToolGUIMediator : BasePanelMediator
    {
        #region SERIALIZED FIELDS

        /// <summary>
        /// Supplies IsDemo through _isDemo, which picks the start directory and whether the browser
        /// may switch directories.
        /// </summary>
        [SerializeField]
        private SceneManagementMediator _sceneManagementMediator;

        // Object references
        [SerializeField]
        private MultimediaToolGUISpawner _multimediaToolGUISpawner;
        /// <summary>
        /// Passed to InitializeGuiParameters in Initialize, which yields _guiController.
        /// </summary>
        [SerializeField] 
        private List<MultimediaToolGUIContainer> _guiContainers;

        /// <summary>
        /// Shown by FileBrowser_FilePicked when the picked file's URL equals that of an item
        /// already in the list.
        /// </summary>
        [Header("Multimedia Global Settings")]
        // notification 
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _douplicateSelectionCancelConfirmationContainer;
        /// <summary>
        /// Shown by CheckSpawnFileCondition when a second video or second PDF player would be
        /// opened.
        /// </summary>
        [SerializeField]
        private ARESCancelConfirmationNotificationContainer _openOneFilePerTimeCancelConfirmationContainer;
        
        [Header("File Browsing Settings")]
        [SerializeField]
        private CalriNiaFileBrowser _fileBrowser;
        /// <summary>
        /// Each listed type must implement ICalriNiaDirectoryContentFilter and have a public
        /// parameterless constructor, because Initialize creates it with Activator.CreateInstance.
        /// </summary>
        [SerializeField, Implements(typeof(ICalriNiaDirectoryContentFilter), TypeGrouping.ByNamespaceFlat)] private List<SystemType> _multimediaFileFilterDefinitions = new List<SystemType>()
        {
            typeof(SceneFileExtensionFilter)
        };

        #endregion
        #region PRIVATE FIELDS

        // GUI Controllers
        private ICalriNiaMultimediaToolGUIController _guiController;
        /// <summary>
        /// Assigned in Initialize; notifications raised before Initialize would find it null.
        /// </summary>
        private ICalriNiaNotificationService _notificationService;

        // Local variables
        private Transform _openItemAnchorList;
        /// <summary>
        /// Starts as the app UI transform in Initialize and is replaced by anchors[0] once the
        /// panel invokes InitBrowserAnchor; new players spawn at its position and rotation.
        /// </summary>
        private Transform _currentMediaParent;
        /// <summary>
        /// Only set by InitBrowserAnchor, and OpenFileBrowser reads its position, so the panel must
        /// report its anchors before the browser can open.
        /// </summary>
        private Transform _currentBrowserParent;
        /// <summary>
        /// The reference never changes, so the spawner and controller receive the same list object
        /// each time.
        /// </summary>
        private readonly List<MultimediaItemData> _multimediaToolItemsList = new List<MultimediaItemData>();
        /// <summary>
        /// Kept up to date by FileBrowser_DirectoryChanged, so a reopened browser starts in the
        /// last visited directory.
        /// </summary>
        private ICalriNiaDirectory _currentDirectory;
        private List<ICalriNiaDirectoryContentFilter> _multimediaFileFilters;
        //fake url for editor testing only
        [SerializeField] private string _fakeUrl;
        /// <summary>
        /// Read anew on every use, so a change of demo state on the scene mediator applies the next
        /// time the browser opens.
        /// </summary>
        private bool _isDemo => _sceneManagementMediator.IsDemo;
        /// <summary>
        /// Name of the subfolder that CopyFilesForPeldevikSaveAsync creates and copies media into.
        /// </summary>
        private const string SKYBOX = "Multimedia";
        #endregion
        #region PUBLIC EVENT
        /// <summary>
        /// Raised only by OnMediaUpdated, with the mode telling listeners whether the snapshot was
        /// added, updated, deleted or given a new path.
        /// </summary>
        public event Action<MultimediaUpdateArgs> MultimediaUpdated;

        #endregion

        #region PUBIC FUNCTIONS

        // Method to set GUI actions for the multimedia tool
        public override CalriNiaGUIActions SetGuiActions()
        {
            // Each panel action is bound to a private handler here; the handlers only work after
            // Initialize has set the controller and notification service.
            return new MultimediaPanelGUIActions
            {
                OpenFileBrowser = MultimediaPanelGUIActions_OpenFileBrowser,
                OpenMedia = MultimediaPanelGUIActions_OpenMedia,
                CloseMedia = MultimediaPanelGUIActions_CloseMedia,
                DeleteMedia = MultimediaPanelGUIActions_DeleteMedia,
                DeleteAllMedia = MultimediaPanelGUIActions_DeleteAllMedia,
                MediaPlayerSpawned = MultimediaPanelGUIActions_MediaPlayerSpawned,
                InitBrowserAnchor = MultimediaPanelGUIActions_InitBrowserAnchor
            };
        }

        /// <summary>
        /// Initializes the Multimedia Tool GUI .
        /// </summary>
        public override void Initialize()
        {
            // base.Initialize runs first; InitializeGuiParameters then outputs _guiController,
            // which OpenGUI, CloseGUI and the add and load paths call.
            base.Initialize();
          
                // Get the necessary GUI controllers and parameters
                InitializeGuiParameters(_guiContainers, out MultimediaToolGUIContainer guiContainer, out MultimediaPanelGUIActions panelGuiActions,
                    out _guiController);

                // Set up notification service
                _notificationService = CalnoDex.NotificationService;

                // Set the anchor for the GUI
                GuiAnchor = transform;
                // Fallback parent for spawning until the panel invokes InitBrowserAnchor.
                _currentMediaParent = CalnoDex.AppWorldService.AppUi;
                _fileBrowser.DisableSwitchDirectories = _isDemo;
                // Demo mode starts at the streamingassets root path; otherwise the browser starts
                // at the known-folders 3d objects path.
                _currentDirectory = _isDemo? new CalriNiaDirectory($@"root\streamingassets\",true) : new CalriNiaDirectory($@"root\knownfolders\3d objects\",true);
                // One filter instance is made per listed type; a type that does not implement the
                // interface makes the cast throw and stops Initialize there.
                _multimediaFileFilters = new List<ICalriNiaDirectoryContentFilter>(_multimediaFileFilterDefinitions.Count);
                foreach (var filterDefinition in _multimediaFileFilterDefinitions)
                {
                    _multimediaFileFilters.Add((ICalriNiaDirectoryContentFilter)Activator.CreateInstance(filterDefinition));
                }
        }

        private void OnDestroy()
      {
          base.OnDestroy();
      }

        public override void PassContentToController(Transform contentParent)
        {
            _guiController.PassContentBody(contentParent);
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            _guiController.OpenGUI();
            // Refreshing the containers from the list on each open lets the panel show items added
            // or loaded while it was closed.
            _guiController.UpdateContainers(_multimediaToolItemsList);
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            _guiController.CloseGui();
        }

        private void MultimediaPanelGUIActions_InitBrowserAnchor(List<Transform> anchors)
        {
            // Order matters: index 0 is the media anchor and index 1 the browser anchor; a list
            // with fewer than two entries throws ArgumentOutOfRangeException.
            _currentMediaParent = anchors[0];
            _currentBrowserParent = anchors[1];

        }

        private void MultimediaPanelGUIActions_OpenFileBrowser(MultimediaToolGUIElement guiElement)
        {
            OpenFileBrowser();
        }

        private void MultimediaPanelGUIActions_DeleteAllMedia()
        {
            DeleteAllMediaItems();
        }

        private void MultimediaPanelGUIActions_MediaPlayerSpawned(MultimediaItemData itemData)
        {
            // SetButton shows the close or open button according to whether the item's player is
            // active.
            itemData.ButtonReference.SetButton();
        }

        private void MultimediaPanelGUIActions_DeleteMedia(MultimediaItemData itemData)
        {
            // The button is refreshed before DeleteMediaItem raises the Deleted snapshot and
            // removes the item from the list.
            itemData.ButtonReference.SetButton();
            DeleteMediaItem(itemData);
        }

        private void MultimediaPanelGUIActions_CloseMedia(MultimediaItemData itemData)
        {
            // By the time this runs the list item has already closed the player, so the button
            // flips to open and the Update snapshot records IsOpen as false.
            itemData.ButtonReference.SetButton();
            OnMediaUpdated(itemData, MultimediaUpdateMode.Update);
        }

        private void MultimediaPanelGUIActions_OpenMedia(MultimediaItemData itemData)
        {
            // Spawning comes first so that the button state and the Update snapshot both read the
            // player as it is after spawning.
            SpawnMediaPlayer(itemData);
            itemData.ButtonReference.SetButton();
            OnMediaUpdated(itemData, MultimediaUpdateMode.Update);

        }

        /// <summary>
        /// Counts only active players; Image items never block. Example: one active video and a
        /// requested Pdf gives videoOpen true and pdfOpen false, so the result is true; a requested
        /// Video would instead show the notification and return false.
        /// </summary>
        private bool CheckSpawnFileCondition(MultimediaItemData.MediaType currentType)
        {
            if (_multimediaToolItemsList != null)
            {
                bool videoOpen = false, pdfOpen = false;
                foreach (var multimediaItemData in _multimediaToolItemsList)
                {
                    if (multimediaItemData.CurrentMediaPlayer.activeSelf)
                    {
                        switch (multimediaItemData.Type)
                        {
                            case MultimediaItemData.MediaType.Video:
                                videoOpen = true;
                                break;
                            case MultimediaItemData.MediaType.Pdf:
                                pdfOpen = true;
                                break;
                        }

                        // Once both types are seen the result cannot change, so the scan stops
                        // early.
                        if (videoOpen && pdfOpen)
                        {
                            break;
                        }
                    }
                }

                if (currentType == MultimediaItemData.MediaType.Video && videoOpen)
                {
                    _notificationService.CreateNotification(_openOneFilePerTimeCancelConfirmationContainer);

                    return false;
                }

                if (currentType == MultimediaItemData.MediaType.Pdf && pdfOpen)
                {
                    _notificationService.CreateNotification(_openOneFilePerTimeCancelConfirmationContainer);

                    return false;
                }
            }

            return true;
        }


        #endregion
        #region INTERNAL FUNCTIONS
        private void FileBrowser_DirectoryChanged(ICalriNiaDirectory directory)
        {
            // Stored so that the next OpenFileBrowser call starts in this directory.
            _currentDirectory = directory;
        }

        // Opens the file browser to allow the user to select a multimedia file
        private void OpenFileBrowser()
        {
            try
            {
                _fileBrowser.DisableSwitchDirectories = _isDemo;

                // GuiAnchor is this mediator's own transform (set in Initialize), so the mediator
                // itself moves to the browser anchor, and the browser receives it as its anchor.
                GuiAnchor.position = _currentBrowserParent.position;
                GuiAnchor.rotation = _currentBrowserParent.rotation;
                GuiAnchor.localScale = new Vector3(0.001f, 0.001f, 0.001f);
                var controlSetting = new BrowserControlSettings
                {
                    Filters = _multimediaFileFilters,
                    StartDirectory = _currentDirectory,
                    FilePicked = FileBrowser_FilePicked,
                    DirectoryChanged = FileBrowser_DirectoryChanged,
                    Anchor = GuiAnchor,
                    FileCategory = FileCategory.Multimedia,
                };
                // Any exception from setup or from opening is logged and not rethrown, so the
                // browser simply does not appear.
                _fileBrowser.OpenGUI(controlSetting);
            }
            catch (Exception e)

            {
                Debug.LogException(e);
                Debug.Log(e.StackTrace);
            }
}

// Callback method for when a multimedia file is selected in the file browser
private void FileBrowser_FilePicked(ICalriNiaFile file)
        {
            // This instance exists only for the URL comparison; AddNewItem builds a fresh one for
            // the item that is kept.
            MultimediaItemData itemData = new MultimediaItemData()
            {
                CurrentCalriNiaFile = file
            };

            if (_multimediaToolItemsList != null)
            {
                foreach (var multimediaToolItem in _multimediaToolItemsList)
                {
                    if (multimediaToolItem.URL == itemData.URL)
                    {
                        // The first match shows the duplicate notification and returns, so nothing
                        // is spawned or added.
                        _notificationService.CreateNotification(_douplicateSelectionCancelConfirmationContainer);
                       
                            return;
                        
                    }
                }
            }
            AddNewItem(file);
        }
// Adds a new multimedia item to the tool
 private void AddNewItem(ICalriNiaFile file)
        {
            MultimediaItemData itemData = new MultimediaItemData()
            {
                CurrentCalriNiaFile = file
            };

            // The player is spawned before the item joins the list, so the stacking spawner
            // receives only the earlier items; the Added snapshot comes last because it reads the
            // new player's transform.
            SpawnMediaPlayer(itemData);
            _multimediaToolItemsList.Add(itemData);

            _guiController.SpawnNewButton(itemData);

            OnMediaUpdated(itemData, MultimediaUpdateMode.Added);

        }
        // Spawns a media player for the specified multimedia item
        private void SpawnMediaPlayer(MultimediaItemData sentItem)
        {
            // The media parent position is passed twice, once as the spawn position and once as
            // the last argument.
            _multimediaToolGUISpawner.SpawnMediaPlayerStacked(_multimediaToolItemsList, sentItem, _currentMediaParent.position, _currentMediaParent.rotation, _currentMediaParent.position);
        }

        // Deletes a multimedia item from the tool
        private void DeleteMediaItem(MultimediaItemData multimediaItem)
        {
            // Items match by URL, not by reference; returning right after Remove keeps the foreach
            // from continuing over a changed list, which would throw InvalidOperationException.
            foreach (var item in _multimediaToolItemsList)
            {
                if (item.URL == multimediaItem.URL)
                {
                    // The Deleted snapshot is raised while the item is still in the list and its
                    // player still exists.
                    OnMediaUpdated(item, MultimediaUpdateMode.Deleted);
                    _multimediaToolItemsList.Remove(item);
                    return;
                }
            }
        }

        // Deletes all multimedia items from the tool
        public void DeleteAllMediaItems()
        {
            // Only items with a player get a Deleted snapshot and have it destroyed; the list is
            // then cleared in one step. The panel clears its own button list separately.
            for (int i = 0; i < _multimediaToolItemsList.Count; i++)
            {
                var itemList = _multimediaToolItemsList[i].CurrentMediaPlayer;

                if (itemList != null)
                {
                    OnMediaUpdated(_multimediaToolItemsList[i],MultimediaUpdateMode.Deleted);
                    Destroy(itemList);
                }
            }

            _multimediaToolItemsList.Clear();
        }

        /// <summary>
        /// Spawns a fake multimedia item with a video URL using the MultimediaToolGUISpawner.
        /// </summary>
        [ContextMenu("Fake Spawn")]
        private void Spawn()
        {
            // Editor-only helper: it adds and spawns an item from _fakeUrl without raising
            // MultimediaUpdated.
            var videoType = new MultimediaItemData()
            {
                CurrentCalriNiaFile = new CalriNiaFile(_fakeUrl)
            };
            _multimediaToolItemsList.Add(videoType);
            _multimediaToolGUISpawner.SpawnMediaPlayer(videoType, _currentMediaParent.position, _currentMediaParent.rotation);
            _guiController.SpawnNewButton(videoType);
        }

        /// <summary>
        /// Loads saved media data into the list and spawns a player for each saved item.
        /// </summary>
        public void LoadSavedData(List<MultimediaSaveDataItem> mediaFiles)
        {
            // Existing items are deleted first, so loading replaces the current set rather than
            // adding to it.
            DeleteAllMediaItems();

            foreach (var mediaFile in mediaFiles)
            {
                var itemData = new MultimediaItemData()
                {
                    CurrentCalriNiaFile = new CalriNiaFile(mediaFile.Path, isDisplayPath: false),
                    OriginalUrl = mediaFile.OriginalPath,
                    SpawnPosition = mediaFile.Position,
                    SpawnRotation = mediaFile.Rotation
                };

                _multimediaToolItemsList.Add(itemData);

                _multimediaToolGUISpawner.SpawnMediaPlayer(itemData, itemData.SpawnPosition, itemData.SpawnRotation);
                // Saved values are local coordinates, as OnMediaUpdated records them, so they are
                // applied again as local values after spawning.
                itemData.CurrentMediaPlayer.transform.localPosition = mediaFile.Position;
                itemData.CurrentMediaPlayer.transform.localRotation = mediaFile.Rotation;

                // Closed items still get a player, which is then deactivated so the button offers
                // to open it.
                if (mediaFile.IsOpen == false)
                {
                    itemData.CurrentMediaPlayer.gameObject.SetActive(false);
                }

                _guiController.SpawnNewButton(itemData);
            }
        }

        public void OnMediaUpdated(MultimediaItemData updatedMedia,MultimediaUpdateMode mode)
        {
            // Reads the item's player transform and active state, so every caller must pass an
            // item whose player has been spawned.
            var dataToSave = new MultimediaSaveDataItem
            {
                Path = updatedMedia.URL,
                OriginalPath = updatedMedia.OriginalUrl,
                Position = updatedMedia.CurrentMediaPlayer.transform.localPosition,
                Rotation = updatedMedia.CurrentMediaPlayer.transform.localRotation,
                IsOpen = updatedMedia.CurrentMediaPlayer.gameObject.activeSelf
            };

            var updateArgs = new MultimediaUpdateArgs()
            {
                MediaFile = dataToSave,
                Mode = mode
            };
            MultimediaUpdated?.Invoke(updateArgs);
            
        }


        public async UniTask<bool> CopyFilesForPeldevikSaveAsync(string path)
        {
            var copyFolderPath = await new CalriNiaDirectory(path)
                .CreateDirectoryWithResultAsync(SKYBOX);

            // Returning to the main thread before logging and before OnMediaUpdated reads Unity
            // transforms later in the method.
            await UniTask.SwitchToMainThread();
            if (!copyFolderPath.Success)
            {
                Debug.LogException(copyFolderPath.ExceptionStack.FirstOrDefault());
                return false;
            }

            var folderPath = Path.Combine(path, SKYBOX);
            // Every item gets an UpdatePath snapshot, including items whose file was already in
            // the folder.
            foreach (var item in _multimediaToolItemsList)
            {
                var newMultimediaPath = Path.Combine(folderPath, item.CurrentCalriNiaFile.FileName);
                // An item already in the folder keeps its file; any other item gets a free file
                // name, so items with the same file name each keep their own copy.
                if (!string.Equals(Path.GetFullPath(item.URL), Path.GetFullPath(newMultimediaPath), StringComparison.OrdinalIgnoreCase))
                {
                    newMultimediaPath = GetFreeFilePath(folderPath, item.CurrentCalriNiaFile.FileName);
                    await Task.Run(() => { File.Copy(item.URL, newMultimediaPath); });

                }

                // The path before the switch is kept as OriginalUrl; for an item already in the
                // folder this is its current path.
                item.OriginalUrl = item.URL; 
                item.CurrentCalriNiaFile = new CalriNiaFile(newMultimediaPath);
                OnMediaUpdated(item,MultimediaUpdateMode.UpdatePath);
            }

            return true;
        }

        /// <summary>
        /// Returns the first free name. Example: with clip.mp4 already present it tries clip
        /// (1).mp4, then clip (2).mp4, and returns the first that does not exist.
        /// </summary>
        private static string GetFreeFilePath(string folderPath, string fileName)
        {
            var path = Path.Combine(folderPath, fileName);
            var name = Path.GetFileNameWithoutExtension(fileName);
            var extension = Path.GetExtension(fileName);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folderPath, $"{name} ({i}){extension}");
            }
            return path;
        }
        #endregion
    }
}
