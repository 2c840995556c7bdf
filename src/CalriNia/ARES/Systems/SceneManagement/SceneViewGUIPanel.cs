/*
 * Drives the scene management window. Initialize stores the SceneViewGUIActions delegates and
 * binds the buttons, the toggles, the rename window and the list item callbacks to them. It must
 * run before the other members, several of which use _actions without a null check. The title
 * label holds the scene name, with a trailing marker while the scene is dirty; rename and save
 * strip that marker first. UpdateScrollableList keeps the full list of files, and each scroll
 * event hands the list only the slice it shows. UpdateInteractionPanel locks the buttons while the
 * actions report processing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using Action = System.Action;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneViewGUIPanel : CalriNiaGUIElement
    {
        public void Initialize(SceneViewGUIActions actionList)
        {
            _actions = actionList;

            _renameWindow.OnRenameSceneCancelled += RenamePanel_Cancelled;
            _renameWindow.OnRenameSceneConfirmed += RenamePanel_Confirmed;
            // Starts with the base window shown and the rename window hidden.
            ActivateRenameSpaceWindow(false);

            _renameWindow.Initialize();

            // List items call back into this panel, which forwards to _actions. The delete
            // callback goes through Delete, so an item's delete button can ask for confirmation.
            _list.ListItemActionContainer = new SceneViewListItemActions
            {
                Delete = Delete,
                GetMetaDataInformation = GetMetaDataInformation,
                ShareAllowed = ShareAllowed,
                Share = Share,
                Unshare = Unshare,
                Cancel = Cancel,
                Receive = Receive,
                IsAutoShareFilesActive = IsAutoShareFilesActive,
                IsAutoGetSharedFilesActive = IsAutoGetSharedFilesActive
            };

            _list.VerticalScrolled += List_VerticalScroll;

            _newSceneButton.SetAction(NewSceneButton_NewScene);
            _saveSceneButton.SetAction(SaveSceneButton_SaveScene);
            _saveExportButton.SetAction(SaveSceneButton_ExportScene);
            _loadSceneButton.SetAction(LoadSceneButton_LoadScene);
            _openFileButton.SetAction(OpenFileButton_OpenFile);

            _editNameButton.SetAction(EditNameButton_EditSpaceName);
            _deleteAllButton.SetAction(DeleteAllButton_DeleteAllModels);

            _toggleAutoShareFiles.SetAction(AutoShareToggle_Toggle);
            _toggleAutoGetSharedFiles.SetAction(AutoReceiveToggle_Toggle);
        }

        /// <summary>
        /// An empty name falls back to _defaultSpaceName. The name is passed to _actions before the
        /// label is rebuilt, with the dirty marker added if needed.
        /// </summary>
        private void UpdatePanelTitleFromInputField(string sceneName)
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                sceneName = _defaultSpaceName;
            }

            _actions.UpdateSceneNameFromPanel(sceneName);
            _sceneNameLabel.text = sceneName;

            if (_isCurrentSceneDirty)
            {
                _sceneNameLabel.text += SCENE_CHANGED_MARKER;
            }
        }

        /// <summary>
        /// Strips exactly one trailing character, which works because the marker is one character
        /// long. For example, "Scene*" becomes "Scene", and "Scene" is returned unchanged.
        /// </summary>
        private string RemoveChangeMarker(string currentLabel)
        {
            if (string.IsNullOrEmpty(currentLabel))
            {
                return currentLabel;
            }

            if (currentLabel.EndsWith(SCENE_CHANGED_MARKER))
            {
                currentLabel = currentLabel.Remove(currentLabel.Length - 1);
            }

            return currentLabel;
        }

        /// <summary>
        /// Prefills the rename field only with a real name, so the default name is not offered for
        /// editing.
        /// </summary>
        private void EditNameButton_EditSpaceName()
        {
            var currentSceneName = _sceneNameLabel.text;
            if (!string.IsNullOrEmpty(currentSceneName))
            {
                currentSceneName = RemoveChangeMarker(currentSceneName);
                if (currentSceneName != _defaultSpaceName)
                {
                    _renameWindow.SetText(currentSceneName);
                }
            }

            ActivateRenameSpaceWindow(true);
        }

        private void RenamePanel_Confirmed(string newName)
        {
            // Compares against the name without the marker, so confirming an unchanged name on a
            // dirty scene does nothing.
            var currentSceneName = RemoveChangeMarker(_sceneNameLabel.text);
            if (newName != currentSceneName)
            {
                UpdatePanelTitleFromInputField(newName);
            }

            ActivateRenameSpaceWindow(false);
        }

        private void RenamePanel_Cancelled() => ActivateRenameSpaceWindow(false);

        /// <summary>
        /// The two windows are mutually exclusive: one is shown while the other is hidden.
        /// </summary>
        private void ActivateRenameSpaceWindow(bool value)
        {
            _baseWindow.SetActive(!value);
            _renameWindow.SetActive(value);
        }

        private bool IsAutoGetSharedFilesActive() => _actions.IsAutoGetSharedFilesActive();

        private bool IsAutoShareFilesActive() => _actions.IsAutoShareFilesActive();

        public void EnableExportButton(bool isActive)
        {
            _saveExportButton.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().IsEnabled = isActive;
        }

        public void EnableNewSpaceButton(bool isActive) => _newSceneButton.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().IsEnabled = isActive;

        private bool ShareAllowed() => _actions.ShareAllowed();

        private void Receive(SceneFileInfo sceneFileInfo) => _actions.Receive?.Invoke(sceneFileInfo);

        private void Cancel(SceneFileInfo sceneFileInfo) => _actions.Cancel?.Invoke(sceneFileInfo);

        private void Unshare(SceneFileInfo sceneFileInfo) => _actions.Unshare?.Invoke(sceneFileInfo);

        private void Share(SceneFileInfo sceneFileInfo) => _actions.Share?.Invoke(sceneFileInfo);

        public void UpdatePanelTitle(string sceneName, bool isSceneDirty)
        {
            _sceneNameLabel.text = sceneName;
            _isCurrentSceneDirty = isSceneDirty;

            if (isSceneDirty)
            {
                _sceneNameLabel.text += SCENE_CHANGED_MARKER;
            }
        }

        /// <summary>
        /// Buttons stay disabled while _actions reports processing. The toggles are resynced and
        /// the visible items redrawn so their buttons follow the latest state.
        /// </summary>
        public void UpdateInteractionPanel()
        {
            EnableButtons(!_actions.IsProcessing());

            SetToggleValues();

            if (_list)
            {
                _list.ManuallyUpdateItems();
            }
        }

        private void EnableButtons(bool value)
        {
            _newSceneButton.SetEnabledState(value);
            _saveSceneButton.SetEnabledState(value);
            _loadSceneButton.SetEnabledState(value);
            _openFileButton.SetEnabledState(value);
            _editNameButton.SetEnabledState(value);
            _deleteAllButton.SetEnabledState(value);
            // Extra actions set in the inspector follow the same enabled state.
            foreach (var calriNiaAction in _disabledCalriNiaActionsDuringProcessing)
            {
                calriNiaAction.SetEnabledState(value);
            }
        }

        public void ShowForgeDownloadingIcon(bool value)
        {
        }

        private void NewSceneButton_NewScene() => _actions?.NewScene?.Invoke();

        private void SaveSceneButton_SaveScene()
        {
            // Passes the name without the marker to SaveScene and redraws the title as dirty, so
            // the marker stays until UpdatePanelTitle is called again.
            var currentSceneName = RemoveChangeMarker(_sceneNameLabel.text);
            UpdatePanelTitle(currentSceneName, true);
            _actions?.SaveScene?.Invoke(currentSceneName);
        }

        private void SaveSceneButton_ExportScene()
        {
            var currentSceneName = _sceneNameLabel.text;
            _actions?.ExportScene?.Invoke(currentSceneName);
        }

        private void LoadSceneButton_LoadScene() => _actions?.OpenSceneFileBrowser?.Invoke(_fileBrowserAnchor);

        private void DeleteAllButton_DeleteAllModels() => _actions?.DeleteAll?.Invoke();

        /// <summary>
        /// Deletes every listed file without confirmation, one per frame through the coroutine.
        /// </summary>
        public void DeleteAllConfirmed() => StartCoroutine(DestroyAllListItems());

        private IEnumerator DestroyAllListItems()
        {
            foreach (var container in _currentListElements)
            {
                // Passing false skips RequestDelete and goes straight to DeleteObject.
                Delete(container, false);
                yield return null;
            }
        }
        private void OpenFileButton_OpenFile() => _actions?.OpenCADFileBrowser?.Invoke(_fileBrowserAnchor);

        private void List_VerticalScroll(object sender, VerticalScrollUpdateIDEventArgs e)
        {
            var topID = e.NewTopID;
            var targetItemCount = _list.TargetItemCount;
            var containerCount = _currentListElements.Count;

            // Clamps the slice to the end of the list. With topID 8, 5 target items and 10 files,
            // 8 + 5 >= 10, so 10 - 8 = 2 items from index 8 are sent. With topID 2, all 5 are
            // sent.
            var numberOfItemsForList = topID + targetItemCount >= containerCount ? containerCount - topID : targetItemCount;
            var containers = _currentListElements.GetRange(topID, numberOfItemsForList);

            // The scroll update passes false as the last argument, while the full refresh in
            // UpdateScrollableList passes true.
            _list.UpdateListItems(containers, topID, containerCount, false);
        }

        /// <summary>
        /// Item delete buttons pass true, which asks _actions for confirmation through
        /// RequestDelete. Passing false deletes at once through DeleteObject.
        /// </summary>
        private void Delete(SceneFileInfo container, bool isConfirmationRequired)
        {
            if (isConfirmationRequired)
            {
                _actions?.RequestDelete?.Invoke(container);
            }
            else
            {
                _actions?.DeleteObject?.Invoke(container);
            }
        }

        private SceneFileInfoMetaDataInformation GetMetaDataInformation() => SceneFileInfoMetaDataInformation;

        private void AutoShareToggle_Toggle() => _actions?.ToggleAutoShareFiles?.Invoke();

        private void AutoReceiveToggle_Toggle() => _actions?.ToggleAutoGetSharedFiles?.Invoke();

        public void UpdateScrollableList(IReadOnlyList<SceneFileInfo> containers)
        {
            // Copies the incoming list into a new List so that later scroll slices read this copy,
            // then shows it from index 0.
            _currentListElements = containers.ToList();
            _list.UpdateListItems(_currentListElements, 0, _currentListElements.Count, true);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (_list)
            {
                // Unsubscribes so the list stops calling this panel once it is destroyed.
                _list.VerticalScrolled -= List_VerticalScroll;
            }
        }

        private void SetToggleValues()
        {
            _toggleAutoShareFiles.SetToggledState(_actions.IsAutoShareFilesActive());
            _toggleAutoGetSharedFiles.SetToggledState(_actions.IsAutoGetSharedFilesActive());
        }

        /// <summary>
        /// Appended to the scene name in the title while the scene has unsaved changes.
        /// RemoveChangeMarker depends on it being one character.
        /// </summary>
        private const string SCENE_CHANGED_MARKER = "*";

        [FormerlySerializedAs("_sceneSaveWarningWindowAnchor")]
        public RectTransform SceneSaveWarningWindowAnchor;
        [SerializeField] private CalriNiaAction _newSceneButton;
        [SerializeField] private CalriNiaAction _saveSceneButton;
        [SerializeField] private CalriNiaAction _saveExportButton;
        [SerializeField] private CalriNiaAction _loadSceneButton;
        [SerializeField] private CalriNiaAction _openFileButton;
        [SerializeField] private CalriNiaAction _editNameButton;
        [SerializeField] private CalriNiaAction _deleteAllButton;
        [SerializeField] private CalriNiaAction _toggleAutoShareFiles;
        [SerializeField] private CalriNiaAction _toggleAutoGetSharedFiles;

        [SerializeField] private string _defaultSpaceName;

        [SerializeField] private CalriNiaAction[] _disabledCalriNiaActionsDuringProcessing;

        [SerializeField] private GameObject _loadObjectIcon;
        [SerializeField] private GameObject _forgeDownloadingIcon;

        [SerializeField] private GameObject _baseWindow;
        [SerializeField] private RenameSceneNotification _renameWindow;

        [SerializeField] private TextMeshProUGUI _sceneNameLabel;

        [SerializeField] private ScrollableList _list;

        [SerializeField] private Transform _fileBrowserAnchor;

        public SceneFileInfoMetaDataInformation SceneFileInfoMetaDataInformation;
        
        /// <summary>
        /// The full set of files from the last UpdateScrollableList call; the scroll handler slices
        /// it.
        /// </summary>
        private List<SceneFileInfo> _currentListElements;

        /// <summary>
        /// Set only by UpdatePanelTitle, and read when a rename rebuilds the title.
        /// </summary>
        private bool _isCurrentSceneDirty;

        private SceneViewGUIActions _actions;
    }
}
