/*
 * Provides the application's general import service as a front end over a single
 * CalriNiaCadImportService. It builds that service from the first custom import configuration,
 * forwards lifecycle calls to it, and re-raises its import events as its own. Exceptions thrown by
 * Update, Destroy and Disable are queued and only logged during the next LateUpdate. Import ids
 * come from a counter that RegisterNextImportId advances and that started imports can push
 * forward. Imports of files whose extension the CAD service does not support are rejected here,
 * and ImporterNotFound is raised for them.
 */
using System;
using System.Collections.Concurrent;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.Services.CADImportService;
using UnityEngine;

namespace CalriNia.Services.GeneralImportService
{
    public class CalriNiaGeneralImportService : BaseVeldeLinService, ICalriNiaGeneralImportService
    {
        private CalriNiaGeneralImportServiceConfiguration _configuration;

        /// <summary>
        /// Highest import id handed out or seen in a started import.
        /// </summary>
        private int _currentImportId;

        private CalriNiaCadImportService _cadImportService;

        public event EventHandler<ICalriNiaFile> ImporterNotFound;

        public event EventHandler<FileImportEventArgs> ImportStarted;
        public event EventHandler<FileImportEventArgs> ImportProgress;

        public event EventHandler<FileImportEventArgs> ImportCompletedSuccessfully;
        public event EventHandler<FileImportEventArgs> ImportFailed;

        public event EventHandler<FileImportEventArgs> ImportCanceled;

        public CalriNiaGeneralImportService() { }

        public CalriNiaGeneralImportService(BaseCalnoDexServiceConfiguration configurationProfile,
            Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            // The profile must be an CalriNiaGeneralImportServiceConfiguration with at least one
            // custom import configuration. Only the first one is used, and a wrong type or an
            // empty list throws here.
            _configuration = configurationProfile as CalriNiaGeneralImportServiceConfiguration;
            _cadImportService = new CalriNiaCadImportService(this, _configuration.CustomImportServiceConfigurations[0], appServiceInterfaceType);
        }

        /// <summary>
        /// Hides the base Initialize and follows the same steps as the constructor. It reads the
        /// first custom import configuration, so a wrong profile type or an empty list throws.
        /// </summary>
        public new void Initialize(BaseCalnoDexServiceConfiguration profile, Type appServiceInterfaceType)
        {
            _configuration = profile as CalriNiaGeneralImportServiceConfiguration;
            base.InitializeProfile(profile, appServiceInterfaceType);
            _cadImportService = new CalriNiaCadImportService(this, _configuration.CustomImportServiceConfigurations[0], appServiceInterfaceType);
        }

        protected override void Initialize()
        {
            // The event handlers are attached after InitializeSelf has been called.
            _cadImportService.InitializeSelf();
            _cadImportService.SelfInitializationResultEvent += ImportService_Initialized;
            _cadImportService.OnImportStarted += ImportService_Started;
            _cadImportService.OnImportProgress += ImportService_Progress;
            _cadImportService.OnImportCompletedSuccessfully += ImportService_Completed;
            _cadImportService.OnImportFailed += ImportService_Failed;
            _cadImportService.OnImportCanceled += ImportService_Cancelled;
        }

        /// <summary>
        /// Filled by the guarded lifecycle calls and emptied in LateUpdate. An exception queued
        /// during Destroy or Disable is logged only if LateUpdate runs again.
        /// </summary>
        private readonly ConcurrentQueue<Exception> _exceptionStack = new ConcurrentQueue<Exception>();

        public override void Reset()
        {
            _cadImportService.Reset();
        }

        public override void LateUpdate()
        {
            try
            {
                _cadImportService.LateUpdate();
            }
            catch (Exception updatingException)
            {
                _exceptionStack.Enqueue(updatingException);
            }

            // TryDequeue can fail if another thread empties the queue first. The loop then checks
            // the count again and stops once the queue is empty.
            while (_exceptionStack.Count > 0)
            {
                if (_exceptionStack.TryDequeue(out var exception))
                {
                    Debug.LogException(exception);
                }
            }
        }

        public override void Destroy()
        {
            try
            {
                _cadImportService.Destroy();
            }
            catch (Exception updatingException)
            {
                _exceptionStack.Enqueue(updatingException);
            }
        }

        public override void Disable()
        {
            try
            {
                _cadImportService.Disable();
            }
            catch (Exception updatingException)
            {
                _exceptionStack.Enqueue(updatingException);
            }
        }

        public override void Update()
        {
            try
            {
                _cadImportService.Update();
            }
            catch (Exception updatingException)
            {
                _exceptionStack.Enqueue(updatingException);
            }
        }


        public void ActivateLicensedImporters(bool isEnabled)
        {
            _cadImportService.ToggleLicensedImporters(isEnabled);
        }

        /// <summary>
        /// Increments before returning, so the first id is 1. The counter is not synchronized.
        /// </summary>
        public int RegisterNextImportId()
        {
            _currentImportId++;

            return _currentImportId;
        }

        /// <summary>
        /// A null or empty extension is logged and the settings are dropped.
        /// </summary>
        public void SetSettings(string extension, CustomImportServiceSettings settings)
        {
            if (string.IsNullOrEmpty(extension))
            {
                Debug.LogError("No extension set");
                return;
            }

            _cadImportService.SetFileSettings(extension, settings);
        }

        public bool TryImport(ICalriNiaFile file, out FileImportEventArgs fileImportEventArgs,
            CustomImportServiceSettings settings = null)
        {
            // Unsupported extensions return false with null args and raise ImporterNotFound.
            // Supported ones return the CAD service's own result.
            if (!_cadImportService.SupportsFileExtension(file.Extension))
            {
                ImporterNotFound?.Invoke(this, file);
                fileImportEventArgs = null;
                return false;
            }

            return _cadImportService.TryImport(file, out fileImportEventArgs, settings);
        }

        /// <summary>
        /// Returns false only when CancelImport throws. An unknown id that causes no exception
        /// still returns true.
        /// </summary>
        public bool TryToCancelImport(int importId)
        {
            try
            {
                _cadImportService.CancelImport(importId);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }

            return true;
        }


        private void ImportService_Initialized(object sender, bool result)
        {
            // The bool in the event is ignored. The outcome is read from the sender, which must be
            // a CalriNiaCadImportService or the cast throws.
            if (!((CalriNiaCadImportService)sender).IsInitialized)
            {
                RaiseInitializationFailed();
                return;
            }

            RaiseSelfInitializationSuccessful();
        }

        private void ImportService_Cancelled(object sender, FileImportEventArgs e)
        {
            ImportCanceled?.Invoke(sender, e);
        }

        private void ImportService_Failed(object sender, FileImportEventArgs e)
        {
            ImportFailed?.Invoke(sender, e);
        }

        private void ImportService_Completed(object sender, FileImportEventArgs e)
        {
            CalnoDex.DebugLog("Import completed successfully", this);

            ImportCompletedSuccessfully?.Invoke(sender, e);
        }

        private void ImportService_Progress(object sender, FileImportEventArgs e)
        {
            ImportProgress?.Invoke(sender, e);
        }

        private void ImportService_Started(object sender, FileImportEventArgs e)
        {
            // Keeps the counter at least as high as any started id. For example, a counter of 3
            // and a started id of 7 set it to 7, so the next RegisterNextImportId returns 8.
            if (_currentImportId < e.ImportId)
            {
                _currentImportId = e.ImportId;
            }

            ImportStarted?.Invoke(sender, e);
        }


        void ICalriNiaGeneralImportService.OnInitializationCompletedSuccessfully()
        {
            OnInitializationCompletedSuccessfully();
        }
    }
}
