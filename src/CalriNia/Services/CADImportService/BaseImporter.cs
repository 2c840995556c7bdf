/*
 * Keeps a registry of running imports keyed by import id and sends each import's outcome back to
 * the caller-supplied callbacks on the main thread. Subclasses build an import process in
 * StartImport, hand it the protected Invoke methods as its callbacks and register it with
 * AddToRegistry. Completion, cancellation and failure are each enqueued to the main thread, where
 * the entry is removed and the process cleaned up, so each of these fires at most once per
 * registered id. Initialize must run before imports start, because it stores the callbacks and the
 * layer. ResetImporter requests cancellation of every running process.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;

namespace CalriNia.Services.CADImportService
{
    internal abstract class BaseImporter<TImportProcess> : ICalriNiaImporter where TImportProcess : ICalriNiaImportProcess
    {
        /// <summary>
        /// Active imports by id. Removing the entry here marks an import as finished.
        /// </summary>
        private readonly ConcurrentDictionary<int, FileImportEventArgs> _idToImportEventArgs =
            new ConcurrentDictionary<int, FileImportEventArgs>();

        protected readonly ConcurrentDictionary<int, TImportProcess> _idToImportProcess =
            new ConcurrentDictionary<int, TImportProcess>();

        /// <summary>
        /// Second map of the same args. TryRemoveFromRegistry never removes entries from it, so
        /// CancelImport can still find an import's objects after it has finished.
        /// </summary>
        private readonly ConcurrentDictionary<int, FileImportEventArgs> _idToImportEventArgsSv =
            new ConcurrentDictionary<int, FileImportEventArgs>();

        /// <summary>
        /// Layer passed to Initialize, stored for subclasses.
        /// </summary>
        protected int Layer;

        public abstract bool ObserveOnUpdate { get; }

        private Action<FileImportEventArgs> _importCompletedSuccessfullyCallback;
        private Action<FileImportEventArgs> _importProgressUpdatedCallback;
        private Action<FileImportEventArgs> _importFailedCallback;
        private Action<FileImportEventArgs> _importCanceledCallback;

        public abstract void StartImport(FileImportEventArgs fileImportEventArgs);

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// Scene transform that imported models are parented under, read from the app world service
        /// each time it is used.
        /// </summary>
        protected Transform Root => CalnoDex.AppWorldService.ModelRoot.transform;

        protected void AddToRegistry(TImportProcess importProcess, FileImportEventArgs args)
        {
            _idToImportEventArgs[args.ImportId] = args;
            _idToImportProcess[args.ImportId] = importProcess;
            _idToImportEventArgsSv[args.ImportId] = args;
        }

        /// <summary>
        /// Succeeds only when both maps still held the id. The second TryRemove is skipped when the
        /// first one fails, so a repeated outcome for an id reports false and fires no callback.
        /// </summary>
        private bool TryRemoveFromRegistry(FileImportEventArgs args, out TImportProcess importProcess)
        {
            importProcess = default;

            return _idToImportEventArgs.TryRemove(args.ImportId, out _) &&
                   _idToImportProcess.TryRemove(args.ImportId, out importProcess);
        }

        protected virtual void InvokeImportCompleteSuccessfullyCallback(FileImportEventArgs args)
        {
            // Removal, the callback and Cleanup all run on the main thread. Cleanup comes after
            // removal, so CancelImport can no longer reach a process whose resources are released.
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                if (TryRemoveFromRegistry(args, out var importProcess))
                {
                    _importCompletedSuccessfullyCallback?.Invoke(args);
                    importProcess.Cleanup();
                }
            });
        }

        protected virtual void InvokeImportCanceledCallback(FileImportEventArgs args)
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                if (TryRemoveFromRegistry(args, out var importProcess))
                {
                    _importCanceledCallback?.Invoke(args);
                    importProcess.Cleanup();
                }
            });
        }

        protected virtual void InvokeImportProgressCallback(FileImportEventArgs args)
        {
            // Progress reports keep the registry entry, because the import is still running.
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                _importProgressUpdatedCallback?.Invoke(args);
            });
        }

        protected virtual void InvokeImportFailedCallback(FileImportEventArgs args)
        {
            CalnoDex.EnqueueActionToMainThreadQueue(() =>
            {
                if (TryRemoveFromRegistry(args, out var importProcess))
                {
                    _importFailedCallback?.Invoke(args);
                    importProcess.Cleanup();
                }
            });
        }

        /// <summary>
        /// Inits the importer and makes it ready to use
        /// </summary>
        /// <param name="layer">The layer the loaded model should be on</param>
        /// <param name="importCompleted">Optional callback to raise when the import was completed</param> 
        /// <param name="importProgress">Optional callback to raise when there was progress made in the import</param> 
        /// <param name="importFailed">Optional callback to raise when the import failed</param> 
        /// <param name="importCanceled">Optional callback to raise when the import was canceled</param> 
        public virtual void Initialize(int layer, Action<FileImportEventArgs> importCompleted,
            Action<FileImportEventArgs> importProgress, Action<FileImportEventArgs> importFailed,
            Action<FileImportEventArgs> importCanceled)
        {
            Layer = layer;
            _importCompletedSuccessfullyCallback = importCompleted;
            _importProgressUpdatedCallback = importProgress;
            _importFailedCallback = importFailed;
            _importCanceledCallback = importCanceled;

            // Set only after all callbacks are stored. Any of the callbacks may be null, and the
            // null-conditional invokes allow that.
            IsInitialized = true;
        }

        public virtual void ResetImporter()
        {
            // Works on a snapshot of the ids. Each CancelImport only requests cancellation, and
            // the entries are removed later by the queued cancel or fail callbacks.
            foreach (var id in _idToImportProcess.Keys.ToArray())
            {
                CancelImport(id);
            }

            IsInitialized = false;
        }

        protected GameObject CreateGameObject(FileImportEventArgs fileImportEventArgs, string name)
        {
            var newGameObject = new GameObject(name);
            // Recording the object on the args lets CancelImport destroy it once the import has
            // left the active registry.
            fileImportEventArgs.AddRelatedGameObject(newGameObject);

            return newGameObject;
        }

        public virtual void ObserveUpdate()
        {
        }

        public virtual void CancelImport(int id)
        {
            // try to cancel on waiting imports
            if (!_idToImportEventArgs.TryGetValue(id, out _))
            {
                // When the import has already finished, the saved args are used instead. Only the
                // first related object is destroyed before the args are reset, so an id with no
                // related objects is left untouched.
                if (_idToImportEventArgsSv.TryGetValue(id, out var args) &&
                    args.RelatedGameObjects.Count > 0)
                {
                    UnityEngine.Object.Destroy(args.RelatedGameObjects[0]);
                    args.Reset();
                }
            }

            // Cancellation of a running process is only requested here. Its outcome comes back
            // later through the canceled or failed callback.
            if (_idToImportProcess.TryGetValue(id, out var importProcess))
            {
                importProcess.Cancel();
            }
        }
    }
}
