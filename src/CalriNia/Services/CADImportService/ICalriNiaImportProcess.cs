/*
 * Contract for a single import run: Initialize supplies the scene root, the file's event arguments
 * and four callbacks for completion, progress, failure and cancellation, Cancel stops the run, and
 * Cleanup drops the callbacks.
 */
using System;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;

namespace CalriNia.Services.CADImportService
{
    public interface ICalriNiaImportProcess
    {
        void Initialize(Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs,
                        Action<FileImportEventArgs> importCompletedSuccessfully,
                        Action<FileImportEventArgs> importProgressUpdated,
                        Action<FileImportEventArgs> importFailed,
                        Action<FileImportEventArgs> importCanceled);

        void Cancel();

        /// <summary>
        /// Cleans up all callbacks, so that they will get garbage collected.
        /// </summary>
        void Cleanup();
    }
}
