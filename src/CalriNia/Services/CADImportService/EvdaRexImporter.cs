/*
 * Imports a CAD file by loading it asynchronously into a Unity model with a loader from the
 * CadExchangerIntegration namespace. EvdaRexImporter creates one EvdaRexImportProcess per request,
 * wires it to the base importer's main-thread callbacks and registers it. The process owns a
 * cancellation token source: Cancel signals it, the loader observes its token, and Cleanup
 * disposes it once the base importer has removed the process.
 */
using System;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;

namespace CalriNia.Services.CADImportService
{
    /// <summary>
    /// Implementation of an real time CAD loader importer
    /// </summary>
    internal class EvdaRexImporter : BaseImporter<EvdaRexImportProcess>
    {
        public override bool ObserveOnUpdate => false;

        public override void StartImport(FileImportEventArgs fileImportEventArgs)
        {
            // Shader.Find returns null when no shader has this name, and the process passes that
            // shader to the loader unchanged.
            var importProcess = new EvdaRexImportProcess(Shader.Find("Mixed Reality Toolkit/Standard"));
            // The base class's Invoke methods are passed as the callbacks, so every outcome goes
            // through the main-thread queue and the registry.
            importProcess.Initialize(Root,
                fileImportEventArgs,
                InvokeImportCompleteSuccessfullyCallback,
                InvokeImportProgressCallback,
                InvokeImportFailedCallback,
                InvokeImportCanceledCallback);

            AddToRegistry(importProcess, fileImportEventArgs);
        }
    }

    internal class EvdaRexImportProcess : ICalriNiaImportProcess
    {
        private readonly Shader _shader;

        public EvdaRexImportProcess(Shader shader)
        {
            _shader = shader;
        }


        /// <summary>
        /// Created once per process. Cancel signals this source and Cleanup disposes it.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource _cts = new System.Threading.CancellationTokenSource();
        private Action<FileImportEventArgs> _importCompletedSuccessfully;
        private FileImportEventArgs _fileImportEventArgs;
        private Transform _targetSceneRoot;

        public void Cancel()
        {
            _cts.Cancel();
        }

        public void Cleanup()
        {
            _cts.Dispose();
        }

        /// <summary>
        /// async void: the caller gets control back at the first await. Outcomes are reported only
        /// through the callbacks, never through exceptions.
        /// </summary>
        public async void Initialize(Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs,
            Action<FileImportEventArgs> importCompletedSuccessfully, Action<FileImportEventArgs> importProgressUpdated,
            Action<FileImportEventArgs> importFailed, Action<FileImportEventArgs> importCanceled)
        {
            _importCompletedSuccessfully = importCompletedSuccessfully;
            _fileImportEventArgs = fileImportEventArgs;
            _targetSceneRoot = targetSceneRoot;
            
            try
            {
                var evdarexLoader = new CalriNia.Ares.CadExchangerIntegration.EvdarexLoader(_shader, 1f, false);
                var model = await evdarexLoader.LoadModelAsync(fileImportEventArgs.File.FullSystemPath, _cts.Token);

                // Passing false keeps the model's local transform, placing it relative to the
                // model root rather than preserving its world pose.
                model.transform.SetParent(_targetSceneRoot, false);
                // Progress is set to complete before the completion callback reads the args.
                _fileImportEventArgs.ProcedureProgress = 1.0f;
                _fileImportEventArgs.SetRootGameObjects(new[] { model });

                _importCompletedSuccessfully.Invoke(_fileImportEventArgs);
            }
            catch (Exception e) when (e is System.Threading.Tasks.TaskCanceledException ||
                                      e is OperationCanceledException)
            {
                // Cancelling the token ends the load with a cancellation exception, which is
                // reported as a cancel rather than a failure.
                importCanceled.Invoke(fileImportEventArgs);
            }
            catch (Exception exception)
            {
                // Any other exception is logged and reported as a failed import.
                Debug.LogException(exception);
                importFailed.Invoke(fileImportEventArgs);
            }
        }
    }
}
