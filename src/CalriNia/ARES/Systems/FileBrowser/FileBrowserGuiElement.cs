/*
 * Runs the file browser panel. Initialize wires the buttons and the scroll list to the
 * FileBrowserGUIActions callbacks and builds one icon material per category. UpdateList shows the
 * folder path, empties the list and requests the folder's content. When the content arrives, the
 * filters run in order, then a parent row, subfolder rows and file rows are built and handed to
 * the scroll list. _loadVersion is bumped on each load so rows from a superseded load are dropped.
 * Checked files collect in _filesToBeOpenList to drive the open-all button, and picking a single
 * file clears that list.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using System.Linq;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Services.FileIOService;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Utilities.FileUtils;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace CalriNia.ARES.Systems.FileBrowser
{
    public class FileBrowserGuiElement : CalriNiaGUIElement
    {
        [SerializeField] private CalriNiaAction _parentFolderButton;
        [SerializeField] private Transform _headerParent;
        [SerializeField] private AresScrollableList _fileScrollableList;
        [SerializeField] private Interactable _closeButton;
        [SerializeField] private CalriNiaAction _omniverseToggle;
        [SerializeField] private CalriNiaAction _localDriveToggle;
        [SerializeField] private Material _baseIconMaterial;
        [SerializeField] private GameObject _fileLoadingAnimation;
        [SerializeField] private CalriNiaAction _openAll;
        [SerializeField] private FileBrowserBookmarks _fileBrowserBookmarks;
        [SerializeField] private GameObject _omniverseLoginPanel;
        [SerializeField] private GameObject _omniverseButtonSelected;
        public GameObject OmniverseLoginPanel => _omniverseLoginPanel;

        /// <summary>
        /// Holds every row except the parent-folder row, which lives in _currentParentFolder.
        /// ResetScrollList can swap in the caller's own list instance.
        /// </summary>
        public List<FileBrowserListItemContainer> CurrentContent { get; private set; } =
            new List<FileBrowserListItemContainer>();

        /// <summary>
        /// Filled by Initialize from the profile icons. The row builders index into it by category,
        /// so a category with no entry throws KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<FileCategory, Material> _extensionMaterials =
            new Dictionary<FileCategory, Material>();

        /// <summary>
        /// Checked files, compared by FullSystemPath. The list survives folder changes, so
        /// AddContainers restores the checks when those files appear again.
        /// </summary>
        private List<ICalriNiaFile> _filesToBeOpenList = new List<ICalriNiaFile>();

        private ICalriNiaDirectory _currentDirectory = null;
        /// <summary>
        /// Scroll index passed to the list. It resets to 0 only when UpdateList receives a
        /// different folder instance, so refreshing the same folder object keeps the position.
        /// </summary>
        private int _currentContentIndex = 0;
        /// <summary>
        /// Incremented when a load starts. The async row builders capture the value and compare it
        /// later, so work belonging to an older load stops adding rows.
        /// </summary>
        private int _loadVersion = 0;

        private GameObject _path;
        private FileBrowserGUIActions _actionList;
        private FileBrowserGUIProfile _profile;
        private Action _onDestroyCall;
        private FileBrowserListItemContainer _currentParentFolder;
        private AudioSource _parentFolderAudioSource;
        private FileCategory _fileCategory;


        public override void OnDestroy()
        {
            base.OnDestroy();
            _onDestroyCall?.Invoke();
        }

        /// <summary>
        /// Raised with false and null when the content-arrival handler starts rebuilding, and with
        /// true and CurrentContent once the rows are published.
        /// </summary>
        public event Action<bool, List<FileBrowserListItemContainer>> OneFileLoadedAndReady;

        /// <summary>
        /// Must run before UpdateList, because SetPath and the row builders dereference _profile,
        /// _actionList and the icon materials set up here.
        /// </summary>
        public void Initialize(FileBrowserGUIActions actionList, FileBrowserGUIProfile profile, Action onDestroyCall)
        {
            if (!_headerParent)
                _headerParent = transform;
            _fileLoadingAnimation.SetActive(false);
            _onDestroyCall = onDestroyCall;
            _profile = profile;
            _actionList = actionList;
            if (_closeButton)
            {
                _closeButton.OnClick.AddListener(() => { _actionList.CloseGUI?.Invoke(); });
            }

            _openAll.SetAction(ImportAllSelectedFiles);
            _parentFolderButton.SetAction(OnParentFolderPressed);
            if (_omniverseToggle)
                _omniverseToggle.SetAction(_actionList.EnterOmniverse);
            if (_localDriveToggle)
                _localDriveToggle.SetAction(_actionList.ExitOmniverse);

            _fileScrollableList.ListItemActionContainer = new FileBrowserListItemActions
            {
                OnFileIOElementSelect = OnFileIOElementSelect,
                OnFileIOElementChecked = OnFileIOElementChecked
            };
            // Shows an empty list until the first load delivers content.
            _fileScrollableList.UpdateListItems(new List<object>(), 0, 0);
            Dictionary<FileCategory, Texture2D> icons = _profile.GetIcons();
            foreach (FileCategory category in icons.Keys)
            {
                // Each category gets its own material copy, so setting its texture leaves the
                // shared base material untouched.
                _extensionMaterials[category] = new Material(_baseIconMaterial);
                _extensionMaterials[category].SetTexture("_MainTex", icons[category]);
            }
            
            _openAll.SetEnabledState(!_filesToBeOpenList.IsNullOrEmpty());
        }

        public void SetOmniverseToggleEnabled(bool isEnabled)
        {
            _omniverseToggle.SetEnable(isEnabled);
        }

        /// <summary>
        /// This method and SetLocalDriveToggled mirror each other: the other source's selected
        /// visual is set to the inverse. Bookmarks switch only when a source becomes selected.
        /// </summary>
        public void SetOmniverseToggled(bool isToggled)
        {
            _localDriveToggle.SetToggledState(!isToggled);
            _omniverseButtonSelected.SetActive(isToggled);
            if (isToggled)
            {
                _fileBrowserBookmarks.OmniverseFileBrowserOpen(true);
            }
        }

        public void SetLocalDriveToggled(bool isToggled)
        {
            _omniverseButtonSelected.SetActive(!isToggled);
            _localDriveToggle.SetToggledState(isToggled);
            if (isToggled)
            {
                _fileBrowserBookmarks.OmniverseFileBrowserOpen(false);
            }
        }

        public void OnParentFolderPressed()
        {
            // Reuses the select path, so going up acts exactly like picking the parent directory
            // row. It does nothing when the current listing built no parent row.
            if (_currentParentFolder != null)
                OnFileIOElementSelect(_currentParentFolder.FileIOElement);
        }

        public void SetPath(ICalriNiaDirectory folder)
        {
            // The path text object is created once and then reused. Its directory-click callback
            // is reassigned on every call.
            if (!_path)
                _path = Object.Instantiate(_profile.PathText, _headerParent);
            FilePathGUIBehaviour relativePathController = _path.GetComponent<FilePathGUIBehaviour>();
            relativePathController.SwitchParentDirectory = _actionList.SwitchDirectory;
            relativePathController.SetPathText(folder);
            _fileBrowserBookmarks.UpdateDirectory(folder);
        }

        /// <summary>
        /// Returns to the caller at the first await. The folder's content arrives through the two
        /// callbacks below, not as the awaited result.
        /// </summary>
        public async void UpdateList(ICalriNiaDirectory folder, List<ICalriNiaDirectoryContentFilter> filters,
            bool disableSwitchDirectories, FileCategory fileCategory)
        {
            _fileCategory = fileCategory;
            if (!ReferenceEquals(_currentDirectory, folder))
            {
                _currentContentIndex = 0;
                _currentDirectory = folder;
            }

            SetPath(folder);
            // Bumping the version here makes any row builder still running for the previous folder
            // discard its rows.
            _loadVersion++;
            CurrentContent.Clear();
            var items = CurrentContent.ConvertAll<object>((i) => i);
            _fileScrollableList.UpdateListItems(items, _currentContentIndex, CurrentContent.Count);
            // The filters and the switch flag travel inside the request parameters and come back
            // to OnDirectoryContentCreationSucceeded.
            var filelistparameters = new FileBrowserListParameters(filters, disableSwitchDirectories);
            await folder.GetDirectoryContentAsync(OnDirectoryContentCreationSucceeded, OnDirectoryContentCreationFailed,
                filelistparameters, true);
        }

        private void OnDirectoryContentCreationFailed(ICalriNiaDirectory folder, Exception exception,
            FileIOAsyncParameters parameters)
        {
            Debug.LogException(exception);
        }

        private async void OnDirectoryContentCreationSucceeded(ICalriNiaDirectory folder,
            ICalriNiaDirectoryContent directoryContent, FileIOAsyncParameters parameters)
        {
            try
            {
                // Captured before any await. If another load starts meanwhile, the versions differ
                // and this load's remaining row adds are skipped.
                int version = ++_loadVersion;
                CurrentContent.Clear();
                OneFileLoadedAndReady?.Invoke(false, null);
                _fileScrollableList.UpdateListItems(new List<object>(), 0, 0);
                _fileLoadingAnimation.SetActive(true);

                // Reads back the filters and flag that UpdateList packed into the request.
                var fileBrowserParameters = parameters as FileBrowserListParameters;
                var filters = fileBrowserParameters.Filters;
                var disableSwitchDirectories = fileBrowserParameters.DisableSwitchDirectories;
                _currentParentFolder = null;
                if (_parentFolderButton != null)
                {
                    ParentButtonVisualState(false);
                }

                if (filters != null)
                {
                    // The filters are chained, so each one receives the output of the filter
                    // before it.
                    foreach (ICalriNiaDirectoryContentFilter filter in filters)
                        directoryContent = directoryContent.GetFilteredContent(filter);
                }

                // Both paths are compared as exact display strings that include the trailing
                // backslash. The root gets no parent row, and the streaming assets folder lists no
                // subfolders.
                bool isStreamingAssetsFolder =
                    string.Equals(folder.FullDisplayPath, "root\\streamingassets\\");
                // When directory switching is disabled, neither the parent row nor the subfolder
                // rows are built.
                if (!disableSwitchDirectories && !string.Equals(folder.FullDisplayPath, "root\\"))
                {
                    var parentFolder = folder.GetParentDirectory();
                    // The parent row goes to _currentParentFolder, not the list. Passing
                    // FileCategory.cad gives it the cad icon material.
                    await AddContainer(parentFolder, FileCategory.cad, version, true);
                }

                if (!disableSwitchDirectories && !isStreamingAssetsFolder)
                {
                    foreach (var directory in directoryContent.Directories)
                        await AddContainer(directory, FileCategory.cad, version);
                }

                // File metadata is read on the main thread, where the list and Unity objects are
                // touched. A load that a newer one has replaced adds no rows, but still ends.
                await UniTask.SwitchToMainThread();
                // One check covers all the file rows because AddContainers does not await.
                if (version == _loadVersion)
                    AddContainers(directoryContent.Files);

                _fileLoadingAnimation.SetActive(false);
                var items = CurrentContent.ConvertAll<object>((i) => i);
                _fileScrollableList.UpdateListItems(items, _currentContentIndex, CurrentContent.Count);
                OneFileLoadedAndReady?.Invoke(true, CurrentContent);
                // The parent button is enabled only when this load built a parent row.
                ParentButtonVisualState(_currentParentFolder != null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        public void ResetScrollList(List<FileBrowserListItemContainer> sendList)
        {
            // Scrolls to the top and adopts sendList itself as CurrentContent, so the next load's
            // Clear empties the caller's list.
            _currentContentIndex = 0;
            CurrentContent = sendList;
            var items = sendList.ConvertAll<object>((i) => i);
            _fileScrollableList.UpdateListItems(items, _currentContentIndex, sendList.Count);
        }

        /// <summary>
        /// Builds file rows synchronously on the calling thread. The icon follows the browsing
        /// category, not each file's own extension.
        /// </summary>
        private void AddContainers(List<ICalriNiaFile> things, bool isParentFolder = false)
        {
            foreach (var item in things)
            {
                // Restores the check mark for files already chosen for multi-open, matched by full
                // path.
                bool isMultiSelect = _filesToBeOpenList.Any(x => x.FullSystemPath == item.FullSystemPath);
                var icon = _extensionMaterials[_fileCategory];
                var extension = item.Extension;
                var size = 0L;
                DateTime date = default;
                if (item is CalriNiaFile || item is Services.FileIOService.CalriNiaDirectory)
                {
                    var info = new System.IO.FileInfo(item.FullSystemPath);
                    date = info.LastWriteTime;
                    // For the cad category, the row keeps the item's own Extension and a size of
                    // 0. Other categories take the extension and byte length from disk.
                    if (_fileCategory != FileCategory.cad)
                    {
                        extension = info.Extension;
                        size = info.Length;
                    }
                }
                else if (item is OmniFile omniverseFile)
                {
                    // Omniverse files take their size from their own metadata, and the date stays
                    // at its default.
                    size = (long)omniverseFile.SizeInBytes;
                }

                var container = new FileBrowserListItemContainer
                {
                    FileIOElement = item,
                    IconMaterial = icon,
                    IsParentFolder = isParentFolder,
                    FileExtension = extension,
                    fileCategory = _fileCategory,
                    FileSize = size,
                    FileDate = date,
                    IsMultipleFileToggle = isMultiSelect
                };
                if (isParentFolder)
                    _currentParentFolder = container;
                else
                    CurrentContent.Add(container);
            }
        }

        /// <summary>
        /// Folders keep the "folder" label, size 0 and the default date. Only CalriNiaFile entries
        /// read FileInfo.
        /// </summary>
        private async UniTask AddContainer(ICalriNiaFileIOBase obj, FileCategory extension, int version,
            bool isParentFolder = false)
        {
            // The icon and defaults are set on the calling thread. The Yield then gives up the
            // rest of the frame before the disk read moves to the thread pool.
            var icon = _extensionMaterials[extension];
            var fileExtension = "folder";
            var size = 0L;
            await UniTask.Yield();
            // The FileInfo read below runs off the main thread, so a slow drive does not block it.
            await UniTask.SwitchToTaskPool();
            DateTime date = default;
            if (obj is CalriNiaFile file)
            {
                var info = new System.IO.FileInfo(obj.FullSystemPath);
                date = info.LastWriteTime;
                if (extension != FileCategory.cad)
                {
                    fileExtension = info.Extension;
                    size = info.Length;
                }
            }
            else if (obj is OmniFile omniverseFile)
            {
                size = (long)omniverseFile.SizeInBytes;
            }

            // The code returns to the main thread before touching CurrentContent. If a newer load
            // has started, the row is dropped.
            await UniTask.SwitchToMainThread();
            if (version != _loadVersion)
                return;
            var container = new FileBrowserListItemContainer
            {
                FileIOElement = obj,
                IconMaterial = icon,
                IsParentFolder = isParentFolder,
                FileExtension = fileExtension,
                fileCategory = extension,
                FileSize = size,
                FileDate = date
            };
            if (isParentFolder)
                _currentParentFolder = container;
            else
                CurrentContent.Add(container);
        }

        private void OnFileIOElementSelect(ICalriNiaFileIOBase fileIOElement)
        {
            // Picking one file first discards any multi-selection. A directory goes to
            // PickDirectory, and any other element is ignored.
            if (fileIOElement is ICalriNiaFile file)
            {
                _filesToBeOpenList?.Clear();
                _actionList?.PickFile.Invoke(file);
                return;
            }

            if (fileIOElement is not ICalriNiaDirectory dir) return;
            _actionList?.PickDirectory.Invoke(dir);
        }

        private void OnFileIOElementChecked(bool isChecked, ICalriNiaFileIOBase fileIOElement)
        {
            // A direct cast throws for a non-file element instead of yielding null, so the null
            // check below only catches a null argument.
            var file = (ICalriNiaFile)fileIOElement;
            if (file == null)
                return;

            if (isChecked)
            {
                // Duplicates are skipped by full path, so checking the same file twice keeps a
                // single entry.
                if (!_filesToBeOpenList.Any(x => x.FullSystemPath == file.FullSystemPath))
                {
                    _filesToBeOpenList?.Add(file);
                }
            }
            else
            {
                // First throws InvalidOperationException when no entry has this path.
                var fileToRemove = _filesToBeOpenList.First(x => x.FullSystemPath == file.FullSystemPath);
                _filesToBeOpenList.Remove(fileToRemove);
            }
            
            // Open-all is enabled whenever at least one file remains checked.
            _openAll.SetEnabledState(!_filesToBeOpenList.IsNullOrEmpty());
        }

        /// <summary>
        /// Disabling the button also mutes its AudioSource, which is looked up once and then
        /// cached.
        /// </summary>
        private void ParentButtonVisualState(bool isActive)
        {
            _parentFolderButton.SetEnable(isActive);

            if (_parentFolderAudioSource == null)
            {
                _parentFolderAudioSource = _parentFolderButton.gameObject.GetComponent<AudioSource>();
            }

            if (_parentFolderAudioSource != null)
            {
                _parentFolderAudioSource.enabled = isActive;
            }
        }

        public void ImportAllSelectedFiles()
        {
            if (!_filesToBeOpenList.IsNullOrEmpty())
            {
                // Passes the checked-list instance itself to PickFiles.
                _actionList.PickFiles(_filesToBeOpenList);
            }
        }

        public void PickDirectory(ICalriNiaDirectory sentDirectory)
        {
            _actionList?.PickDirectory.Invoke(sentDirectory);
        }
    }
}
