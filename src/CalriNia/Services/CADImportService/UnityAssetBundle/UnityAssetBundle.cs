/*
 * Imports Unity asset bundles and reuses an earlier load when a file with the same display path is
 * imported again. Each StartImport creates a new UnityAssetBundleImportProcess, subscribes to its
 * FinishedAssetBundleRequest event, registers and initializes it, then either reloads from the
 * stored AssetBundleCreateRequest or starts a fresh import. The event handler keeps one stored
 * request per display path, so a new request for a path already present replaces the old one under
 * the existing key.
 */
using System.Linq;
using System;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using UnityEngine;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.Services.CADImportService.UnityAssetBundle
{
    /// <summary>
    /// Carries a file together with the asset bundle request made for it, raised when that request
    /// finishes.
    /// </summary>
    internal class AssetBundleEventArgs : EventArgs
    {
        public readonly ICalriNiaFile File;
        public readonly AssetBundleCreateRequest Request;

        public AssetBundleEventArgs(ICalriNiaFile file, AssetBundleCreateRequest request)
        {
            File = file;
            Request = request;
        }
    }

    internal class UnityAssetBundleImporter : BaseImporter<UnityAssetBundleImportProcess>
    {
        /// <summary>
        /// Entries are found by scanning for a matching FullDisplayPath, not by key equality, so
        /// two file objects with the same path share one entry.
        /// </summary>
        private readonly Dictionary<ICalriNiaFile, AssetBundleCreateRequest> _dataSet = new Dictionary<ICalriNiaFile, AssetBundleCreateRequest>();
        private UnityAssetBundleImportProcess _importProcess;
        
        public override bool ObserveOnUpdate => false;

        public override void StartImport(FileImportEventArgs fileImportEventArgs)
        {
            // The field holds only the most recent process. Each call makes a new one with its own
            // subscription.
            _importProcess = new UnityAssetBundleImportProcess(Layer); 
            _importProcess.FinishedAssetBundleRequest += AddRequestToDataSet;
            AddToRegistry(_importProcess, fileImportEventArgs);

            _importProcess.Initialize(Root, fileImportEventArgs, InvokeImportCompleteSuccessfullyCallback,
                InvokeImportProgressCallback, InvokeImportFailedCallback, InvokeImportCanceledCallback);

            // A match by display path alone selects the reload path. In that case, StartImport on
            // the process is not called.
            var previouslyLoadedFile = _dataSet.Keys.FirstOrDefault(key => key.FullDisplayPath == fileImportEventArgs.File.FullDisplayPath);
                
            if (previouslyLoadedFile is not null)
            {
                _importProcess.ReloadAsset(_dataSet[previouslyLoadedFile]);
            }
            else
            {
                _importProcess.StartImport();
            }
        }

        private void AddRequestToDataSet(object sender, AssetBundleEventArgs e)
        {
            // If a key with the same display path exists, that key is reused, so the dictionary
            // never gains a second entry for one path.
            var key = _dataSet.Keys.FirstOrDefault(key => key.FullDisplayPath == e.File.FullDisplayPath);
            if (key is null)
            {
                _dataSet[e.File] = e.Request;
            }
            else
            {
                _dataSet[key] = e.Request;
            }
        }
    }
}
