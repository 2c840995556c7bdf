/*
 * Keeps the Inspector-assigned materials that scene file list items use, and runs the scene view
 * window through a controller that builds panels from an injected profile. The constructor only
 * stores the profile and actions. The window is created later, in the InitializeGUI override, and
 * is handed the actions there. Most public update methods pass their call on to the window or the
 * pending panel and do nothing when that object is missing or destroyed. The save and export
 * progress panels share one field, and the save warning panel is placed under an anchor of the
 * window and reports its confirm or cancel buttons through SetSaveWarningAction.
 */
using CalriNia.ARES.GlobalGUI;
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// Control metadata file info assigned to SceneFileInfo item inside file object lists.
    /// </summary>
    [Serializable]
    public class SceneFileInfoMetaDataInformation {
        #region SERIALIZATION FIELDS
        /// <summary>
        /// Inspector entry that pairs an extension string with an icon material; it is read only
        /// through the dictionary built in GetIconsPerExtension.
        /// </summary>
        [Serializable]
        private class IconPerExtension
        {
            [SerializeField]
            private string _extension;
            public string Extension => _extension;
            [SerializeField]
            private Material _icon;
            public Material Icon => _icon;
        }

        /// <summary>
        /// Used to select icon foreach file type metadata.
        /// </summary>
        [SerializeField]
        private List<IconPerExtension> _iconsPerExtensions = new List<IconPerExtension>();


        /// <summary>
        /// The material fields below are serialized and only exposed read-only, so they can be
        /// changed only in the Inspector.
        /// </summary>
        [SerializeField]
        private Material _importProgressMaterial;
        /// <summary>
        /// Used to display file importing progress.
        /// </summary>
        public Material ImportProgressMaterial => _importProgressMaterial;
        [SerializeField]
        private Material _networkProgressMaterial;
        /// <summary>
        /// Used to display file networking progress.
        /// </summary>
        public Material NetworkProgressMaterial => _networkProgressMaterial;

        [SerializeField]
        private Material _ownershipMaterial;
        /// <summary>
        /// Used to mark file which user owns.
        /// </summary>
        public Material OwnershipMaterial => _ownershipMaterial;

        [SerializeField]
        private Material _foreignMaterial;
        /// <summary>
        /// Used to mark foreign files.
        /// </summary>
        public Material ForeignMaterial => _foreignMaterial;

        [SerializeField]
        private Material _defaultMaterial;
        /// <summary>
        /// Default material.
        /// </summary>
        public Material DefaultMaterial => _defaultMaterial;

        [SerializeField]
        private Material _defaultIcon;
        /// <summary>
        /// Default file icon.
        /// </summary>
        public Material DefaultIcon => _defaultIcon;
        #endregion
        #region INTERNAL FIELDS

        /// <summary>
        /// Used to fast access.
        /// </summary>
        private Dictionary<string, Material> _iconsPerExtensionInternal;

        /// <summary>
        /// Used to get icons for extensions.
        /// </summary>
        public Dictionary<string, Material> IconsPerExtension => GetIconsPerExtension();

        #endregion
        #region IMPLEMENTATON

        /// <summary>
        /// The lookup is built on first access and then cached, so later changes to
        /// _iconsPerExtensions are not picked up. Duplicate extensions do not throw, because the
        /// indexer overwrites: entries ("obj", A) then ("obj", B) give dict["obj"] == B. Keys use
        /// the default case-sensitive string comparer, so "OBJ" and "obj" are separate entries.
        /// </summary>
        private Dictionary<string, Material> GetIconsPerExtension()
        {
            if (_iconsPerExtensionInternal == null)
            {
                _iconsPerExtensionInternal = new Dictionary<string, Material>();
                foreach (var iconPerExtension in _iconsPerExtensions)
                {
                    _iconsPerExtensionInternal[iconPerExtension.Extension] = iconPerExtension.Icon;
                }
            }

            return _iconsPerExtensionInternal;
        }

        #endregion
    }

    /// <summary>
    /// Acts like a bridge between the UI layer and other classes providing consistent Api.
    /// </summary>
    public class SceneViewController : ARESDetachableMenuGUIController, IARESSceneViewGUIController
    {
        #region FIELD DECLARATION
        /// <summary>
        /// Profile that gets injected on startup.
        /// It contains references to meta data informations.
        /// </summary>
        private SceneViewGUIProfile _guiProfile;
        /// <summary>
        /// Profile that passes functionality to connect components with each other.
        /// </summary>
        private SceneViewGUIActions _guiActions;
        /// <summary>
        /// Windows stored in a prefab in the profile.
        /// </summary>
        private SceneViewGUIPanel _sceneViewPanel;
        
        /// <summary>
        /// The saving screen panel that gets opened when a save button is pressed.
        /// </summary>
        private SceneSavingPendingPanelHandler _pendingPanel;

        /// <summary>
        /// Created under the window's SceneSaveWarningWindowAnchor when the warning is shown, and
        /// gets its button callbacks in SetNotificationActions.
        /// </summary>
        private SceneSaveWarning _sceneSaveWarningPanel;

        /// <summary>
        /// Set from outside and copied onto the window on each UpdateFileList call, so a new value
        /// takes effect only at the next list update.
        /// </summary>
        public SceneFileInfoMetaDataInformation SceneFileMetaData { get; set; }

        #endregion
        #region IMPLEMENTATION

        /// <summary>
        /// Receives the profile and the actions through the constructor.
        /// </summary>
        public SceneViewController(SceneViewGUIProfile guiProfile, SceneViewGUIActions actions) : base(actions)
        {
            // Both references are only stored here, because the window that uses them is not
            // created until InitializeGUI runs.
            _guiProfile = guiProfile;
            _guiActions = actions;
        }

        /// <summary>
        /// The Unity bool check also treats a destroyed window as missing, so calls made before
        /// creation or after DestroyGui do nothing.
        /// </summary>
        public void UpdatePanelName(string sceneName, bool isSceneDirty)
        {
            if (_sceneViewPanel)
            {
                _sceneViewPanel.UpdatePanelTitle(sceneName, isSceneDirty);
            }
        }

        public void UpdateInteractionPanel()
        {
            if (_sceneViewPanel != null)
            {
                _sceneViewPanel.UpdateInteractionPanel();
            }
        }

        public void EnableNewSpaceButton(bool isEnabled)
        {
            if (_sceneViewPanel != null)
            {
                _sceneViewPanel.EnableNewSpaceButton(isEnabled);
            }
        }
        
        public void ShowForgeDownloadingIcon(bool value)
        {
        }

        #region BASE_DETACHABLE_GUI_CONTROLLER_IMPLEMENTATION
        /// <summary>
        /// When an anchor is set, the window is placed at the anchor's pose and the anchor is
        /// cleared, so it is used only once. Any later re-creation parents the window under
        /// AppUiTransform and keeps the prefab's local pose.
        /// </summary>
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            if (GuiAnchor)
            {
                var position = GuiAnchor.position;
                var rotation = GuiAnchor.rotation;
                _sceneViewPanel = UnityEngine.Object.Instantiate(_guiProfile.DetachableWindow, position, rotation, AppUiTransform);
                GuiAnchor = null;
            }
            else
            {
                _sceneViewPanel = UnityEngine.Object.Instantiate(_guiProfile.DetachableWindow, AppUiTransform);
            }
            
            // The actions reach the window before its GameObject goes to the base overload, whose
            // result is returned as the GUI element.
            _sceneViewPanel.Initialize(_guiActions);

            return base.InitializeGUI(_sceneViewPanel.gameObject);
        }

        /// <summary>
        /// Returns null when there is no window. The field is cleared before the base destroy runs,
        /// so the forwarding methods become no-ops afterward.
        /// </summary>
        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (!_sceneViewPanel)
            {
                return null;
            }
            
            var guiElement = _sceneViewPanel.gameObject;
            _sceneViewPanel = null;
            return base.DestroyGui(guiElement, true);
        }
        #endregion

        /// <summary>
        /// The metadata is assigned before the list is rebuilt, so the items created in
        /// UpdateScrollableList see the current materials.
        /// </summary>
        public void UpdateFileList(IReadOnlyList<SceneFileInfo> containers)
        {
            if (!_sceneViewPanel)
            {
                return;
            }
            
            _sceneViewPanel.SceneFileInfoMetaDataInformation = SceneFileMetaData;
            _sceneViewPanel.UpdateScrollableList(containers);
        }
        
        /// <summary>
        /// Gets called when a save button is pressed.
        /// </summary>
        public void SetSavePendingPanelActive(bool active)
        {
            if (active)
            {
                // Save and export panels share _pendingPanel, so the field only ever holds the
                // most recently created one, and that is the one later state updates and
                // deactivation act on.
                _pendingPanel = UnityEngine.Object.Instantiate(_guiProfile.SceneSavingPendingPanel);
                InitializeGUI(_pendingPanel.gameObject);
            }
            else
            {
                // Deactivating when no panel exists does nothing. The field is not cleared, and
                // the destroyed object then fails the Unity bool check.
                if (_pendingPanel)
                    DestroyGui(_pendingPanel.gameObject, true);
            }
        }
        
        public void SetExportPendingPanelActive(bool active)
        {
            if (active)
            {
                _pendingPanel = UnityEngine.Object.Instantiate(_guiProfile.SceneExportingPendingPanel);
                InitializeGUI(_pendingPanel.gameObject);
            }
            else
            {
                if (_pendingPanel)
                    DestroyGui(_pendingPanel.gameObject, true);
            }
        }

        public void SetSceneSaveWarningPanelActive(bool isActive)
        {
            if (isActive)
            {
                // Must be called while the window exists, because its anchor is read without a
                // null check.
                _sceneSaveWarningPanel = UnityEngine.Object.Instantiate(_guiProfile.SceneSaveWarningPanel,
                    _sceneViewPanel.SceneSaveWarningWindowAnchor);
                InitializeGUI(_sceneSaveWarningPanel.gameObject);

                // The buttons are wired only when the instance survived initialization.
                if (_sceneSaveWarningPanel)
                    SetNotificationActions();
            }
            else
            {
                if (_sceneSaveWarningPanel)
                    DestroyGui(_sceneSaveWarningPanel.gameObject, true);
            }
        }

        /// <summary>
        /// Confirm invokes SetSaveWarningAction with true and cancel with false. A missing button
        /// is skipped, and its action is never set.
        /// </summary>
        private void SetNotificationActions()
        {
            if (_sceneSaveWarningPanel.ConfirmButton)
            {
                System.Action confirmAction = () => { _guiActions.SetSaveWarningAction.Invoke(true); };
                _sceneSaveWarningPanel.ConfirmButton.SetAction(confirmAction);
            }

            if (_sceneSaveWarningPanel.CancelButton)
            {
                System.Action cancelAction = () => { _guiActions.SetSaveWarningAction.Invoke(false); };
                _sceneSaveWarningPanel.CancelButton?.SetAction(cancelAction);
            }
        }

        public void SetSceneItemSaveState(SceneSavingState state)
        {
            // Progress goes to whichever pending panel is held, save or export. With none, the
            // call does nothing.
            if (_pendingPanel)
            {
                _pendingPanel.UpdateSceneItemSaveState(state);
            }
        }
        
        public void SetCopyModelsState(SceneSavingState state)
        {
            if (_pendingPanel)
            {
                _pendingPanel.UpdateModelCopyState(state);
            }
        }

        public void SetExportModelsState(SceneSavingState state)
        {
            if (_pendingPanel)
            {
                _pendingPanel.UpdateModelExportState(state);
            }
        }
        
        /// <summary>
        /// Calls the window's DeleteAllConfirmed directly and does not go through the DeleteAll
        /// action.
        /// </summary>
        public void DeleteAll()
        {
            if (_sceneViewPanel)
            {
                _sceneViewPanel.DeleteAllConfirmed();
            }
        }
        
        public void OnListItemDestroyed(int importID)
        {
            Debug.Log("something missing?");
        }
        #endregion
    }
}
