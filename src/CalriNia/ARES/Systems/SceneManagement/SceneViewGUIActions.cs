using System;
using CalriNia.ARES.GlobalGUI;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    /// <summary>
    /// <see cref="CalriNiaGUIActions"/> class that can be used in other scripts to change the functionality of the UI, as it connects <see cref="SceneViewController"/> and <see cref="SceneViewGUIPanel"/>.
    /// </summary>
    public class SceneViewGUIActions : CalriNiaGUIActions
    {
        /// <summary>
        /// Gets invoked when a delete object button is pressed.
        /// </summary>
        public Action<SceneFileInfo> DeleteObject;
    
        /// <summary>
        /// Gets invoked when a button was pressed that opens up the folder explorer.
        /// </summary>
        public Action<Transform> OpenCADFileBrowser;
        
        /// <summary>
        /// Gets invoked when the user pressed the delete button of the CADInfoListItem.
        /// </summary>
        public Action<SceneFileInfo> RequestDelete;

        /// <summary>
        /// Gets invoked when the user pressed the open scene from file button.
        /// </summary>
        public Action<Transform> OpenSceneFileBrowser;

        /// <summary>
        /// Gets invoked when the user presses the new scene button.
        /// </summary>
        public Action NewScene;

        /// <summary>
        /// Gets invoked when the user intends to delete all files.
        /// </summary>
        public Action DeleteAll;
        
        /// <summary>
        /// Gets called when the scene changes names.
        /// </summary>
        public Action<string> UpdateSceneNameFromPanel;
        
        /// <summary>
        /// Gets invoked when user presses the save button.
        /// Passes the saveAs string to the SceneManager, it can result in save or save as then.
        /// </summary>
        public Action<string> SaveScene;

        /// <summary>
        /// Gets invoked when user presses the export scene as... button.
        /// Passes the exportAs string to the SceneManager.
        /// </summary>
        public Action<string> ExportScene;


        /// <summary>
        /// The input field can take input from the VirtualKeyboard
        /// </summary>
        public Action<CalriNiaKeyboardInputReceiver> ActivateInputFieldAction;
        
        /// <summary>
        /// Gets called when cancel is pressed that will cancel the transferring. It will delete the already transferred files
        /// </summary>
        public Action<SceneFileInfo> Cancel;
        /// <summary>
        /// These receive the file item the user acted on in the list.
        /// </summary>
        public Action<SceneFileInfo> Share;
        public Action<SceneFileInfo> Unshare;
        public Action<SceneFileInfo> Receive;
        /// <summary>
        /// Toggles take no argument. The caller decides the new state.
        /// </summary>
        public Action ToggleAutoShareFiles;
        public Action ToggleAutoGetSharedFiles;

        /// <summary>
        /// The panel queries these when it needs the current setting or status. They return a value
        /// rather than being invoked for an effect.
        /// </summary>
        public Func<bool> IsAutoShareFilesActive;
        public Func<bool> IsAutoGetSharedFilesActive;
        public Func<bool> IsProcessing;
        public Func<bool> ShareAllowed;

        /// <summary>
        /// The controller invokes this with true when the save warning is confirmed and with false
        /// when it is cancelled.
        /// </summary>
        public Action<bool> SetSaveWarningAction;
    }
}
