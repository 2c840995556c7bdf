/*
 * Imports OBJ files. OBJImporter builds an OBJImportProcess with the importer's layer, default
 * shader and object factory, registers it, and sets its callbacks through Initialize. Only then
 * does it call StartImport, which reads those callbacks. The process awaits an OBJLoader and then
 * polls the loader's parse and creation flags in a coroutine to report progress. Completion comes
 * from the loader's ObjectLoaded callback, which relayers the object, parents it under the scene
 * root and fires the completion callback. Cancel stops the loader and fires the cancel callback
 * once, while Cleanup drops the callbacks without firing any.
 */
using System;
using System.Collections;
using Dummiesman;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace CalriNia.Services.CADImportService.OBJ
{
    internal class OBJImporter : BaseImporter<OBJImportProcess>
    {
        public override bool ObserveOnUpdate => false;

        public override void StartImport(FileImportEventArgs fileImportEventArgs)
        {
            Shader shader = CalriNiaImporterProfile.FindDefaultShader();

            // The lambda captures this import's arguments, so each object the loader asks for is
            // made by the importer's CreateGameObject for this import.
            OBJImportProcess process = new OBJImportProcess(fileImportEventArgs,
                Layer,
                (string name) => this.CreateGameObject(fileImportEventArgs, name),
                shader);

            AddToRegistry(process, fileImportEventArgs);

            // Initialize must come before StartImport, because StartImport fires the progress
            // callback and needs the scene root that AssetImportCompleted parents to.
            process.Initialize(Root, fileImportEventArgs, InvokeImportCompleteSuccessfullyCallback,
                InvokeImportProgressCallback, InvokeImportFailedCallback,InvokeImportCanceledCallback);

            process.StartImport();
        }
    }

    internal class OBJImportProcess : ICalriNiaImportProcess
    {
        public FileImportEventArgs FileImportEventArgs { get; private set; }
        
        
        private Action<FileImportEventArgs> _importCompleteCallback;
        private Action<FileImportEventArgs> _importProgressUpdateCallback;
        private Action<FileImportEventArgs> _importCanceledCallback;
        private Action<FileImportEventArgs> _importFailedCallback;
        
        private readonly Shader _defaultShader;
        /// <summary>
        /// Highest progress reported so far. New values are sent only when they exceed it, so the
        /// reported progress never goes backwards.
        /// </summary>
        private float _progress;
        private OBJLoader _loader;
        private readonly int _layer;
        private readonly Func<string, GameObject> _createGameObject;
        private Transform _targetSceneRoot;
        
        public OBJImportProcess(FileImportEventArgs args,int layer, Func<string,GameObject> createGameObject, Shader defaultShader)
        {
            _defaultShader = defaultShader;
            FileImportEventArgs = args;
            _layer = layer;
            _createGameObject = createGameObject;
        }

        public async void StartImport()
        {
            // The state is set before the try, so even an early failure is reported with the
            // parsing state.
            FileImportEventArgs.CurrentInternalStateIdentifier = "ParsingData";
            

            try
            {
                FileImportEventArgs.ImportProgress = 0f;
                _importProgressUpdateCallback?.Invoke(FileImportEventArgs);
                

                // OnRootObjectCreated records the root as the import result as soon as the loader
                // creates it. ObjectLoaded is what finishes the import.
                _loader = new OBJLoader(OnRootObjectCreated,FileImportEventArgs.ImportId, _defaultShader)
                    { LayerIndex = _layer, ObjectLoaded = OnObjectLoaded, RootDisplayPath = FileImportEventArgs.File.DisplayName};
                
                await _loader.Load(FileImportEventArgs.File.FullSystemPath, _createGameObject);
                
                // Progress polling starts only after Load's task has completed.
                CalnoDex.RemoteStartCoroutine(this.ObserveProgress());
            }
            catch (Exception e)
            {
                // Any exception while creating or awaiting the loader is logged and reported as a
                // failure.
                Debug.LogException(e);
                _importFailedCallback?.Invoke(FileImportEventArgs);
            }
        }

        private void OnRootObjectCreated([NotNull] GameObject root)
        {
            FileImportEventArgs.SetRootGameObjects(new[] {root});
        }
        
        private IEnumerator ObserveProgress()
        {
            // Without a loader, the coroutine ends without sending any report.
            if (_loader != null)
            {
                while (!_loader.ParseFileDone)
                {
                    // Polling stops as soon as the import leaves the Executing state, for example
                    // after a cancel.
                    if (FileImportEventArgs.State != CustomImportState.Executing)
                        yield break;

                    yield return null;

                    // The parse phase fills 0 to 0.8. For example, ParseFileProgress 0.5 gives
                    // 0.4, which is sent only if it is above the last reported value.
                    float progress = _loader.ParseFileProgress * 0.8f;
                    
                    if (progress > _progress)
                    {
                        _progress = progress;
                        FileImportEventArgs.ImportProgress = _progress;
                        FileImportEventArgs.CurrentInternalStateIdentifier = "ParsingData";
                        _importProgressUpdateCallback?.Invoke(FileImportEventArgs);
                    }
                }
                
                while (!_loader.ObjCreateDone)
                {
                    if (FileImportEventArgs.State != CustomImportState.Executing)
                        yield break;

                    yield return null;

                    // The creation phase reports values from 0.8 upward, under the
                    // ModelCreatorProcessing state.
                    float progress = _loader.ParseFileProgress * 0.2f + 0.8f;
                    
                    if (progress > _progress)
                    {
                        _progress = progress;
                        FileImportEventArgs.ImportProgress = _progress;
                        FileImportEventArgs.CurrentInternalStateIdentifier = "ModelCreatorProcessing";
                        _importProgressUpdateCallback?.Invoke(FileImportEventArgs);
                    }
                }

                FileImportEventArgs.CurrentInternalStateIdentifier = "ModelCreatorProcessing";
                _importProgressUpdateCallback?.Invoke(FileImportEventArgs);
            }
        }

        private void OnObjectLoaded(GameObject gameObject)
        {
            AssetImportCompleted(gameObject);
        }

        private void AssetImportCompleted(GameObject importedObj)
        {
            // GetComponentsInChildren includes the object's own Transform, so the root and every
            // descendant get the import layer.
            foreach (Transform t in importedObj.GetComponentsInChildren<Transform>())
            {
                t.gameObject.layer = _layer;
            }

            // worldPositionStays is false, so the object keeps its local position, rotation and
            // scale relative to the new parent.
            importedObj.transform.SetParent(_targetSceneRoot, false);

            FileImportEventArgs.ImportProgress = 1f;
            FileImportEventArgs.CurrentInternalStateIdentifier = "Finished";

            _importCompleteCallback?.Invoke(FileImportEventArgs);
        }

        /// <summary>
        /// Replaces the arguments given to the constructor with these, so later reports use this
        /// instance.
        /// </summary>
        public void Initialize([NotNull] Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs, Action<FileImportEventArgs> importCompletedSuccessfully,
            Action<FileImportEventArgs> importProgressUpdated,
            Action<FileImportEventArgs> importFailed,
            Action<FileImportEventArgs> importCanceled)
        {
            _targetSceneRoot = targetSceneRoot;
            FileImportEventArgs = fileImportEventArgs;
            _importCompleteCallback = importCompletedSuccessfully;
            _importProgressUpdateCallback = importProgressUpdated;
            _importFailedCallback = importFailed;
            _importCanceledCallback = importCanceled;
        }
        
        /// <summary>
        /// The other callbacks are cleared before the cancel callback fires, so a late loader
        /// callback can no longer report success, progress or failure. Clearing the cancel callback
        /// afterwards means a second Cancel fires nothing.
        /// </summary>
        public void Cancel()
        {
            _loader?.Cancel();
            _importCompleteCallback = null;
            _importProgressUpdateCallback = null;
            _importFailedCallback = null;
            _importCanceledCallback?.Invoke(FileImportEventArgs);
            _importCanceledCallback = null;
        }

        /// <summary>
        /// Drops every callback without invoking any, so a process that is still running goes
        /// silent.
        /// </summary>
        public void Cleanup()
        {
            _importCompleteCallback = null;
            _importProgressUpdateCallback = null;
            _importFailedCallback = null;
            _importCanceledCallback = null;
        }
    }
}
