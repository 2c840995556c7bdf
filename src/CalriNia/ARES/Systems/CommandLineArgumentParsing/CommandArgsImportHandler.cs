/*
 * Collects candidate file paths into a FIFO queue, and the mediator's Update drains them. Paths
 * are validated when added. ProcessNextFileAsync handles at most one file per call. A file named
 * CurrentSessionInfo.txt is copied into the 3D objects folder, and any other file is loaded as a
 * model through the scene mediator. In demo mode nothing is dequeued: after a startup window
 * measured from AppStartTime, the queue is cleared and a notification is shown. The owner must set
 * AppStartTime, which the mediator does when services are registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Isar.Native;
using UnityEngine;
using CalriNia.Services.FileIOService;
using CalriNia.ARES.Systems.CommandLineArgumentParsing;
using CalriNia.ARES.Systems.MixedReality.MixedRealityToolkit.DragAndDrop.Services;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.MultiUser;
using CalriNia.Services.NotificationService;
using Zenject;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    public class CommandArgsImportHandler
    {
        private const string EXE_EXT = ".exe";
        private const string TXT_EXT = ".txt";

        /// <summary>
        /// The demo-mode window is measured from AppStartTime.
        /// </summary>
        private const int AUTO_IMPORT_STARTUP_TIMEOUT_SECS = 90;

        private CommandLineArgsMediator _commandMediator;
        private readonly Queue<string> _fileImportList = new Queue<string>();

        /// <summary>
        /// Expression-bodied, so a new directory object is built and resolved on every access.
        /// </summary>
        private string _3dObjectsFolder =>
            new CalriNiaDirectory($"root\\knownfolders\\3d objects\\", true).FullSystemPath;

        public bool HasFileInList => _fileImportList.Count > 0;
        private SceneManagementMediator _sceneMediator => _commandMediator.SceneMediator;
        private Systems.MultiUser.SessionHandler.SessionWindowHandler _sessionWindowHandler =>
            _commandMediator.SessionWindowHandler;

        public CommandArgsImportHandler(CommandLineArgsMediator commandMediator) =>
            _commandMediator = commandMediator;

        /// <summary>
        /// If left unset, this stays DateTime.MinValue, so the demo-mode age check exceeds 90
        /// seconds on its first run.
        /// </summary>
        public DateTime AppStartTime;
        /// <summary>
        /// Invalid paths are dropped silently. The same path can be queued more than once.
        /// </summary>
        public void AddFileToImportList(string path)
        {
            if (!IsValidFilePath(path))
                return;

            _fileImportList.Enqueue(path);
        }

        /// <summary>
        /// Rejects paths without an extension, paths ending in .exe in any case, and files that do
        /// not exist at the time of adding. Environment.GetCommandLineArgs lists the executable
        /// first, and that entry is rejected here. Example: "C:\App\App.EXE" fails, and "C:\model"
        /// fails for lacking an extension.
        /// </summary>
        private bool IsValidFilePath(string commandLineArg)
        {
            bool hasExtension = Path.HasExtension(commandLineArg);
            if (!hasExtension)
                return false;

            bool isExeExtension = Path.GetExtension(commandLineArg).Equals(EXE_EXT, StringComparison.InvariantCultureIgnoreCase);
            if (isExeExtension)
                return false;

            return File.Exists(commandLineArg);
        }

        /// <summary>
        /// In demo mode the head is only peeked, so inside the window it stays queued and is
        /// checked again on every call. The switch to the main thread runs the Unity log and
        /// notification there.
        /// </summary>
        public async UniTask ProcessNextFileAsync()
        {
            if (_fileImportList.TryPeek(out var nextCommandArg))
            {
                if (_sceneMediator.IsDemo)
                {
                    await UniTask.SwitchToMainThread();
                    
                    // protect demo mode against automatic imports after startup.
                    var diff = DateTime.Now - AppStartTime;
                    if (diff.TotalSeconds > AUTO_IMPORT_STARTUP_TIMEOUT_SECS)
                    {
                        // clear queue silently: 
                        Debug.LogWarning("Auto Import Timeout! Automatic file import is not supported in DEMO MODE! Deleted the pending import list..");
                        _fileImportList.Clear();
                        
                        _commandMediator.ShowAutoImportDeniedNotification();
                    }
                    
                    return;
                }

                // Dequeued before importing, so a file whose import throws is not retried.
                _fileImportList.Dequeue();

                if (IsValidSessionFile(nextCommandArg))
                    await ImportSessionFile(nextCommandArg);
                else
                    await ImportCadFile(nextCommandArg);

                // execute only one import per cycle:
                return;
            }
        }

        private async Task ImportCadFile(string filePath)
        {
            var fileToOpen = new CalriNiaFile(filePath, false);
            var modelImportArgs = new ModelImportArgs(fileToOpen);
            await _sceneMediator.LoadLocalModelAsync(modelImportArgs);
        }

        /// <summary>
        /// Only copies the file. No connection is made here.
        /// </summary>
        private async UniTask ImportSessionFile(string sourceSessionFilePath)
        {
            await CopySessionFileTo3dObjects(sourceSessionFilePath);
        }

        /// <summary>
        /// Switches to the main thread, opens the sharing menu, selects cloud mode, then joins
        /// using the QR code read from file, in that order.
        /// </summary>
        private async Task ConnectBySessionFile()
        {
            await UniTask.SwitchToMainThread();
            _sceneMediator.HandMenubarMediator.OpenMenuItem(MainMenuItemId.SHARING);
            _sessionWindowHandler.ChangeSessionMode(Systems.MultiUser.SessionHandler.SessionConnectionType.Cloud);
			_sessionWindowHandler.JoinSessionByQrCodeFromFile();
        }
        
        /// <summary>
        /// The yield and task-pool switch move the file IO off the main thread. If source and
        /// destination resolve to the same path, it returns early so the file is not deleted. An
        /// existing destination is removed first because File.Copy without overwrite throws when
        /// the target exists.
        /// </summary>
        private async Task CopySessionFileTo3dObjects(string sourceSessionFilePath)
        {
            await UniTask.Yield();
            await UniTask.SwitchToTaskPool();
            var destFileName = "CurrentSessionInfo.txt";
            var destFilePath = Path.Combine(_3dObjectsFolder, destFileName);
            if (string.Equals(Path.GetFullPath(sourceSessionFilePath), Path.GetFullPath(destFilePath), StringComparison.OrdinalIgnoreCase))
                return;
            if (File.Exists(destFilePath))
                File.Delete(destFilePath);

            File.Copy(sourceSessionFilePath, destFilePath);
        }

        /// <summary>
        /// The extension test uses a case-sensitive EndsWith, while the name test ignores case. So
        /// "CurrentSessionInfo.TXT" fails at the first check.
        /// </summary>
        private bool IsValidSessionFile(string filePath)
        {
            const string sessionFileName = "CurrentSessionInfo.txt";
            
            if (!filePath.EndsWith(TXT_EXT))
                return false;

            var fileName = Path.GetFileName(filePath);

            if (!string.Equals(fileName, sessionFileName, StringComparison.CurrentCultureIgnoreCase))
                return false;

            return true;
        }
    }
}
