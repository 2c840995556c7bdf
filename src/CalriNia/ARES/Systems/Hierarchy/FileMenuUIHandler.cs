/*
 * Binds the file menu buttons (new, load object, load space, save and export) to the scene view
 * manager and runs the rename window used for saving. Initialize must be called before the buttons
 * respond. It subscribes to the rename events, initialises and hides the window, and sets the
 * button actions. Save opens the rename window prefilled with the active scene's name. Confirming
 * applies a changed name, hides the window and saves. Cancelling only hides the window.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.ARES.Systems.SceneManagement;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class FileMenuUIHandler : CalriNiaGUIElement
    {
        //UI References
        [SerializeField]
        private RenameSceneNotification _renameWindow;
        [SerializeField]
        private CalriNiaAction _newSpaceButton;
        [SerializeField]
        private CalriNiaAction _loadSpaceButton;
        [SerializeField]
        private CalriNiaAction _saveSpaceButton;
        [SerializeField]
        private CalriNiaAction _exportSpaceButton;
        [SerializeField]
        private CalriNiaAction _loadObjectButton;
        [SerializeField]
        private RectTransform _fileBrowserAnchor;

        [Inject]
        private SceneViewManager _sceneViewManager;

        [Inject]
        private SceneManagementMediator _sceneManagementMediator;
        [Inject]
        private SpaceManagerMediator _spaceManagerMediator;

        private SpaceManagerGuiController _spaceManagerGuiController => _spaceManagerMediator.SpaceManagerGuiController;

        /// <summary>
        /// Call this once. Each call adds the rename handlers again, so repeated calls would run
        /// them more than once.
        /// </summary>
        public void Initialize()
        {
            _renameWindow.OnRenameSceneCancelled += RenameSpaceNotification_Cancelled;
            _renameWindow.OnRenameSceneConfirmed += RenameSpaceNotification_Confirmed;
            _renameWindow.Initialize();
            ActivateRenameSpaceWindow(false);
            SetButtonActions();
        }

        private void SetButtonActions()
        {
            _newSpaceButton.SetAction(NewSpaceButton_Clicked);
            _loadObjectButton.SetAction(LoadObjectButton_Clicked);
            _loadSpaceButton.SetAction(LoadSpaceButton_Clicked);
            _saveSpaceButton.SetAction(SaveSpaceButton_Clicked);
            _exportSpaceButton.SetAction(ExportSpaceButton_Clicked);
        }

        private void NewSpaceButton_Clicked()
        {
            _sceneViewManager.NotifyUserToCreateNewSpace();
        }

        /// <summary>
        /// This is async void, so the button callback returns at the first await while the file
        /// browser opens.
        /// </summary>
        private async void LoadObjectButton_Clicked()
        {
            await _sceneViewManager.OpenFileBrowserAsync(_fileBrowserAnchor);
        }

        private void LoadSpaceButton_Clicked()
        {
            _sceneViewManager.OpenSpaceFileBrowser(_fileBrowserAnchor);
        }

        private void SaveSpaceButton_Clicked()
        {
            string currentName = GetCurrentSpaceName();
            ActivateRenameSpaceWindow(true);
            _renameWindow.SetText(currentName);
        }

        /// <summary>
        /// Reads the name of the active scene item from the registry's serialisation data.
        /// </summary>
        private string GetCurrentSpaceName()
        {
            return _sceneManagementMediator.SceneObjectRegistry.SerializationData.ActiveSceneItem.Name;
        }

        private void ExportSpaceButton_Clicked()
        {
            _sceneViewManager.NotifyUserToExportScene(string.Empty);
        }

        private void ActivateRenameSpaceWindow(bool value)
        {
            _renameWindow.SetActive(value);
        }

        private void RenameSpaceNotification_Confirmed(string newName)
        {
            string oldName = GetCurrentSpaceName();
            // The space is renamed and the tab refreshed only when the name changed; saving
            // happens either way.
            if (newName != oldName)
            {
                _sceneManagementMediator.UpdateSpaceName(newName);
                _spaceManagerGuiController.UpdateSpaceTabName();
            }

            ActivateRenameSpaceWindow(false);
            _sceneViewManager.SaveSpace(string.Empty);
        }

        /// <summary>
        /// Cancelling hides the window without saving.
        /// </summary>
        private void RenameSpaceNotification_Cancelled()
        {
            ActivateRenameSpaceWindow(false);
        }
    }
}
