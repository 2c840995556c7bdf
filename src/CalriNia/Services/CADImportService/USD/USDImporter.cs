/*
 * Runs USD imports one at a time: the first request starts a USDImportProcess immediately and
 * later ones wait in a queue. _fileImportedCounter counts the running import plus those queued.
 * Completion, failure and cancellation each lower it, floored at zero, and start the next queued
 * file. Example: A, B and C arrive; A starts (1), B and C queue (2, 3); A completes (2) and B
 * starts; B fails (1) and C starts; C is canceled (0), so the next request starts at once.
 */
using System;
using System.Collections.Concurrent;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Utilities.UnityEngineUtils;
using UnityEngine;

namespace CalriNia.Services.CADImportService.USD
{
    internal class USDImporter : BaseImporter<USDImportProcess>
    {
        private readonly ConcurrentQueue<FileImportEventArgs> _fileImportQueue =
            new ConcurrentQueue<FileImportEventArgs>();

        private Material _defaultMaterial;
        private int _fileImportedCounter;
        /// <summary>
        /// False keeps this importer out of CalriNiaCadImportService's per-frame polling.
        /// </summary>
        public override bool ObserveOnUpdate => false;

        public override void Initialize(int layer, Action<FileImportEventArgs> importCompleted,
            Action<FileImportEventArgs> importProgress, Action<FileImportEventArgs> importFailed,
            Action<FileImportEventArgs> importCanceled)
        {
            base.Initialize(layer, importCompleted, importProgress, importFailed, importCanceled);

            _defaultMaterial = CalriNiaImporterProfile.FindDefaultMaterial();
            // These USD importer variables are static, so they apply to every USD import; the
            // layer set here is the one ImportSceneAsGameObject gives each root object.
            Unity.Formats.USD.USDImporterVariables.DefaultShader = CalriNiaImporterProfile.FindDefaultShader();
            Unity.Formats.USD.USDImporterVariables.UnityLayer = (UnityLayer)layer;
        }

        public override void StartImport(FileImportEventArgs fileImportEventArgs)
        {
            if (_fileImportedCounter == 0)
                StartImportProcess(fileImportEventArgs);
            else
                _fileImportQueue.Enqueue(fileImportEventArgs);

            _fileImportedCounter++;
        }

        private void StartImportProcess(FileImportEventArgs fileImportEventArgs)
        {
            var importProcess = new USDImportProcess(Root, _defaultMaterial);
            AddToRegistry(importProcess, fileImportEventArgs);
            importProcess.Initialize(Root, fileImportEventArgs, InvokeImportCompleteSuccessfullyCallback,
                InvokeImportProgressCallback, InvokeImportFailedCallback, InvokeImportCanceledCallback);
            importProcess.Start();
        }

        protected override void InvokeImportCompleteSuccessfullyCallback(FileImportEventArgs args)
        {
            // Only imports still in the registry are reported, with progress forced to 1; the
            // queue advances either way.
            if (_idToImportProcess.TryGetValue(args.ImportId, out _))
            {
                args.ImportProgress = 1f;
                base.InvokeImportCompleteSuccessfullyCallback(args);
            }

            _fileImportedCounter = _fileImportedCounter <= 0 ? 0 : _fileImportedCounter - 1;
            if (_fileImportQueue.TryDequeue(out var nextArgs))
                StartImportProcess(nextArgs);
        }

        protected override void InvokeImportProgressCallback(FileImportEventArgs args)
        {
            // Drops reports for unknown IDs and any state other than Executing.
            if (!_idToImportProcess.ContainsKey(args.ImportId)) return;

            if (args.State != CustomImportState.Executing) return;

            base.InvokeImportProgressCallback(args);
        }

        protected override void InvokeImportFailedCallback(FileImportEventArgs args)
        {
            base.InvokeImportFailedCallback(args);

            _fileImportedCounter = _fileImportedCounter <= 0 ? 0 : _fileImportedCounter - 1;
            if (_fileImportQueue.TryDequeue(out var nextArgs))
                StartImportProcess(nextArgs);
        }

        protected override void InvokeImportCanceledCallback(FileImportEventArgs args)
        {
            base.InvokeImportCanceledCallback(args);

            // Cancellation frees the slot too, so queued files still run after a canceled one.
            _fileImportedCounter = _fileImportedCounter <= 0 ? 0 : _fileImportedCounter - 1;
            if (_fileImportQueue.TryDequeue(out var nextArgs))
                StartImportProcess(nextArgs);
        }
    }
}
