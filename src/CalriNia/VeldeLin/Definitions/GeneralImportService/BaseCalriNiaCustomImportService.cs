using System.Collections;
using System.Collections.Generic;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Definitions.FileIOService;

using CalriNia.VeldeLin.Utilities.CoroutineUtils;
using CalriNia.VeldeLin.Utilities.InterfaceUtils;
using UnityEngine;

namespace CalriNia.VeldeLin.Definitions.GeneralImportService
{
    /// <summary>
    /// Post procedures run one at a time in configured order. Each one's completion or failure
    /// callback starts the next through ExecuteProcedures.
    /// </summary>
    public abstract class BaseCalriNiaCustomImportService : BaseVeldeLinService
    {
        protected readonly ICalriNiaGeneralImportService GeneralImportService;
        private readonly BaseCalriNiaCustomImportServiceConfiguration _configuration;

        /// <summary>
        /// Cancels the import with the given identifier.
        /// </summary>
        /// <param name="importID">Identifier of the import to cancel.</param>
        public abstract void CancelImport(int importID);
        
        /// <summary>
        /// Dictionary to store custom settings for each import service and extension (import service + extension).
        /// </summary>
        private readonly Dictionary<string, CustomImportServiceSettings> _settingsPerExtensionMap = new Dictionary<string, CustomImportServiceSettings>();

        /// <summary>
        /// Procedures executed after a successfull import.
        /// with the import args of this procedures
        /// </summary>
        private readonly List<ICalriNiaPostImportProcedure> _procedures = new List<ICalriNiaPostImportProcedure>();
        /// <summary>
        /// Tracks import procedure index mapping, per FileImportEventArgs.
        /// </summary>
        private readonly Dictionary<FileImportEventArgs, int> _importProcedureIndexMap = new Dictionary<FileImportEventArgs, int>();
        /// <summary>
        /// Number of running executions per shared procedure instance.
        /// </summary>
        private readonly Dictionary<ICalriNiaPostImportProcedure, int> _procedureActiveCount = new Dictionary<ICalriNiaPostImportProcedure, int>();

        protected BaseCalriNiaCustomImportService(ICalriNiaGeneralImportService hostingService, BaseCalriNiaCustomImportServiceConfiguration configuration, System.Type appServiceInterfaceType) : base(configuration, appServiceInterfaceType)
        {
            GeneralImportService = hostingService;
            _configuration = configuration;
            ServiceConfiguration = configuration.AppServiceConfiguration;
        }

        protected virtual BaseCalriNiaCustomImportServiceConfiguration Configuration => _configuration;

        /// <summary>
        /// Priority equals import priority because we want to detect ajustments as soon as possible.
        /// And there is no information to acquire, which we need to wait for.
        /// </summary>
        public override uint Priority => _configuration.ImportPriority;

        #region CalriNiaImportService Events
        
        /// <summary>
        /// Invoked after the file was imported starts.
        /// </summary>
        public event System.EventHandler<FileImportEventArgs> OnImportStarted;
        /// <summary>
        /// Invoked anytime the callback of a import threat imports data. Used to update state.
        /// </summary>
        public event System.EventHandler<FileImportEventArgs> OnImportProgress;
        /// <summary>
        /// Invoked after the file was imported successfully.
        /// </summary>
        public event System.EventHandler<FileImportEventArgs> OnImportCompletedSuccessfully;
        /// <summary>
        /// Invoked after the file was imported with an error.
        /// </summary>
        public event System.EventHandler<FileImportEventArgs> OnImportFailed;
        /// <summary>
        /// Invoked after the file was imported and canceled.
        /// </summary>
        /// <remarks>
        /// This is used currently because we have no cancellation token support in the importer to cancel import serverside which is desired. (limitation based on implementation)
        /// When a user decideds to send a file to server directly after it was imported locally with bad quality for example. This spawns a request to server, and we get the file.
        /// When we already send another cancels the request to the import service, actually we have the file (since import is local).
        /// The import prequest is up to 10s long and so we would wait for this request.
        /// Therefore doing this is overhead, but simulates an canceling with later result when it arives into the application (Already happens currently, because no canellatoon token usage)
        /// <seealso cref="CustomImportState"/>
        /// </remarks>
        public event System.EventHandler<FileImportEventArgs> OnImportCanceled;

        #endregion

        /// <summary>
        /// Initializes this import service.
        /// </summary>
        protected override void Initialize()
        {
            // Procedures are registered before anything could call ExecuteProcedures. The
            // configuration order becomes the execution order.
            RegisterPostProcedures();
            RegisterLoggersForOwnEvents();
        }

        /// <summary>
        /// Tries to import a file by calling the underlying api and importing within the engine.
        /// </summary>
        /// <param name="file">File to import.</param>
        /// <param name="fileImportEventArgs">Information regarding the import process. null on return.</param>
        /// <param name="settings">Custom settings to use for import only.</param>
        /// <returns>True, if import could be started, false otherwise.</returns>
        public virtual bool TryImport(ICalriNiaFile file, out FileImportEventArgs fileImportEventArgs, CustomImportServiceSettings settings = null)
        {
            // Subclasses that support importing must override this; the base version always
            // throws.
            throw new System.NotImplementedException("File Import is not supported in " + Name);
        }

        /// <summary>
        /// Sets the settings for import behavior of a file regarding a certain filetype (extension).
        /// For example it is possible to determine if gltf files should be imported as is,
        /// or to be imported including augmenting data.
        /// </summary>
        /// <param name="extension">File extension type to import customly.</param>
        /// <param name="settings">Custom settings for certain extension.</param>
        public virtual void SetFileSettings(string extension, CustomImportServiceSettings settings)
        {
            // A null or empty extension only logs an error. A null settings value is stored, and
            // lookups later hand back that null with success.
            if (string.IsNullOrEmpty(extension))
            {
                Debug.LogError("No extension set");
                return;
            }

            // Keys compare case-sensitively, so ".GLB" and ".glb" are separate entries. A later
            // call replaces the earlier settings.
            _settingsPerExtensionMap[extension] = settings;
        }

        /// <summary>
        /// Tries to import a file by calling the underlying api and importing within the engine.
        /// </summary>
        /// <param name="settings">Settings that should be Set. Can be null</param>
        /// <param name="extension">File Extension to get settings for</param>
        protected bool TryGetSettingsForNotDefinedSettings(ref CustomImportServiceSettings settings, string extension)
        {
            // no settings given or already set.
            if (settings != null)
            {
                // Caller-supplied settings always take precedence over registered ones.
                return true;
            }

            // A null extension throws here, because the dictionary rejects null keys.
            if (!_settingsPerExtensionMap.ContainsKey(extension))
            {
                return false;
            }
            
            settings = _settingsPerExtensionMap[extension];

            return true;
        }

        /// <summary>
        /// Each call advances one step. It is called once to start and again from each completion
        /// or continue-on-fail callback. Canceled or failed args stop the chain.
        /// </summary>
        protected void ExecuteProcedures(FileImportEventArgs args)
        {
            CalnoDex.DebugLog("Executing Post Processing Procedures...", this);
            if (args.State == CustomImportState.Canceled || args.State == CustomImportState.Failed)
            {
                CalnoDex.DebugLog("Cancelled or failed executing Import Procedure.", this);
                return;
            }
            
            if (_procedures.Count == 0)
            {
                CalnoDex.DebugLog("No Import Procedures to execute.", this);
                // This path and the completion of the last procedure both set FinishedSuccess
                // before the success event is raised.
                args.SetState(CustomImportState.FinishedSuccess);
                OnImportCompletedSuccessfully?.Invoke(this, args);
                return;
            }
            
            // Every call consumes one index, so calling twice for the same args skips a procedure.
            // Example with two procedures: calls return 0, 1, then 2, which finishes. Keys compare
            // by reference, so a new args object starts at 0.
            int procedureIndex = GetCurrentProcedureId(args);
            
            if (procedureIndex >= _procedures.Count)
            {
                CalnoDex.DebugLog("Finished all Import Procedures.", this);
                if (_procedures.Count > 0)
                {
                    CalnoDex.DebugLog($"Procedures total: {_procedures.Count}", this);
                }
                
                args.SetState(CustomImportState.FinishedSuccess);
                OnImportCompletedSuccessfully?.Invoke(this, args);
                return;
            }

            var currentProcedure = _procedures[procedureIndex];
            CalnoDex.DebugLog($"Executing Import Procedures {procedureIndex}, Service: {args.ServiceName}", this);
            // Procedure instances are created once per service and shared by all its imports.
            ExecuteProcedure(currentProcedure, args);
            
        }

        private int GetCurrentProcedureId(FileImportEventArgs args)
        {
            int procedureIndex = 0;
            if (_importProcedureIndexMap.ContainsKey(args))
            {
                procedureIndex = _importProcedureIndexMap[args];
                _importProcedureIndexMap[args] = procedureIndex + 1;
            }
            else
            {
                _importProcedureIndexMap[args] = 1;
            }
            return procedureIndex;
        }

        private void ExecuteProcedure(ICalriNiaPostImportProcedure procedure, FileImportEventArgs args)
        {
            // Subscribing before Execute ensures that a procedure finishing synchronously inside
            // Execute still reaches the handlers.
            RegisterPostProcedureEvents(procedure);
            procedure.Execute(args);
        }

        private void RegisterPostProcedureEvents(ICalriNiaPostImportProcedure procedure)
        {
            _procedureActiveCount.TryGetValue(procedure, out int count);
            _procedureActiveCount[procedure] = count + 1;
            if (count > 0)
            {
                return;
            }
            procedure.PostImportProcedureCompleted += PostImportProcedure_ImportCompleted;
            procedure.PostImportProcedureFailed += PostImportProcedure_ImportFailed;
            procedure.PostImportProcedureCanceled += PostImportProcedure_ImportCanceled;
        }

        /// <summary>
        /// Every handler unsubscribes first. Otherwise the next Execute on the same shared instance
        /// would add a second subscription and fire twice.
        /// </summary>
        private void UnregisterCallbacksFromProcedure(ICalriNiaPostImportProcedure procedure)
        {
            _procedureActiveCount.TryGetValue(procedure, out int count);
            if (count > 1)
            {
                _procedureActiveCount[procedure] = count - 1;
                return;
            }
            _procedureActiveCount.Remove(procedure);
            procedure.PostImportProcedureCompleted -= PostImportProcedure_ImportCompleted;
            procedure.PostImportProcedureFailed -= PostImportProcedure_ImportFailed;
            procedure.PostImportProcedureCanceled -= PostImportProcedure_ImportCanceled;
        }

        /// <summary>
        /// Started is promoted to Executing before OnImportStarted is raised. Failed and Canceled
        /// start the cleanup before raising their event. Other states are ignored.
        /// </summary>
        protected void HandleImportState(object sender, FileImportEventArgs args, CustomImportState state)
        {
            switch (state)
            {
                case CustomImportState.Started:
                    args.SetState(CustomImportState.Executing);
                    OnImportStarted?.Invoke(sender, args);
                    break;
                case CustomImportState.Executing:
                case CustomImportState.ProcedureExecuting:
                    OnImportProgress?.Invoke(sender, args);
                    break;
                case CustomImportState.Failed:
                    CalnoDex.RemoteStartCoroutine(CleanupGameObjectsOfFailedOrCanceledImport(args));
                    OnImportFailed?.Invoke(sender, args);    
                    break;
                case CustomImportState.FinishedSuccess:
                    OnImportCompletedSuccessfully?.Invoke(sender, args);
                    break;
                case CustomImportState.Canceled:
                    CalnoDex.RemoteStartCoroutine(CleanupGameObjectsOfFailedOrCanceledImport(args));
                    OnImportCanceled?.Invoke(sender, args);
                    break;
            }
        }
        
        /// <summary>
        /// This coroutine destroys related game objects per frame after a certain time.
        /// See <see cref="ImportEventArgs.RelatedGameObjects"/> and doc there for more details
        /// </summary>
        /// <param name="args"></param>
        /// <returns></returns>
        private IEnumerator CleanupGameObjectsOfFailedOrCanceledImport(FileImportEventArgs args)
        {
            // RelatedGameObjects returns a fresh list, so destroying during iteration is fine.
            // Already-destroyed objects fail Unity's null check and are skipped.
            if (args.RelatedGameObjects != null)
            {
                foreach (GameObject obj in args.RelatedGameObjects)
                {
                    if (obj)
                    {
                        GameObject.Destroy(obj);
                        // Yields a frame only when FPSTimer.HasTimeForMaxFPSElapsed is true, which
                        // spreads destruction across frames.
                        if (FPSTimer.HasTimeForMaxFPSElapsed())
                        {
                            yield return null;
                        } 
                    }
                }
            }

            // RootGameObjects returns a new list, so the Remove below changes only this copy; the
            // args keep their root set.
            var rootGameObjects = args.RootGameObjects;
            if (rootGameObjects != null)
            {
                foreach (var rootGameObject in rootGameObjects.ToArray())
                {
                    if (rootGameObject)
                    {
                        rootGameObjects.Remove(rootGameObject);
                        GameObject.Destroy(rootGameObject);
                        if (FPSTimer.HasTimeForMaxFPSElapsed())
                        {
                            yield return null;
                        } 
                    }
                }
            }
        }


        #region PostProcedureCallbackImplementation
        /// <summary>
        /// Handles fail of the post procedure. Will add procedure result to gameobject.
        /// </summary>
        /// <param name="sender">Sender reference of the invoking component.</param>
        /// <param name="args">Event arguments of procedure.</param>
        private void PostImportProcedure_ImportFailed(object sender, PostImportProgressUpdate args)
        {
            UnregisterCallbacksFromProcedure(args.Procedure);
            // The flag is read from the procedure itself. Continuing moves straight on to the next
            // procedure index.
            if (args.Procedure.ContinueOnFailed)
            {
                CalnoDex.DebugLogWarning("Procedure " + args.Procedure.GetType().Name + " failed, but continue", this);
                ExecuteProcedures(args.FileImportEventArgs);
            }
            else
            {
                CalnoDex.DebugLogWarning("Procedure " + args.Procedure.GetType().Name + " failed!", this);
                // A failure reported by a procedure raises OnImportFailed directly, without the
                // object cleanup in HandleImportState.
                args.FileImportEventArgs.SetState(CustomImportState.Failed);
                OnImportFailed?.Invoke(this, args.FileImportEventArgs);
            }
        }
        
        /// <summary>
        /// Handles cancellation of a post procedure. Will add procedure result to gameobject.
        /// Canceling a import, will halt all proceeding post procedures.
        /// </summary>
        /// <param name="sender">Sender reference of the invoking component.</param>
        /// <param name="args">Event arguments of procedure.</param>
        private void PostImportProcedure_ImportCanceled(object sender, PostImportProgressUpdate args)
        {
            UnregisterCallbacksFromProcedure(args.Procedure);
            Debug.LogWarning("Procedure " + args.Procedure.GetType().Name + " canceled!");
            // Cancel ends the chain: ExecuteProcedures is not called again, and the Canceled state
            // would make it return early anyway.
            args.FileImportEventArgs.SetState(CustomImportState.Canceled);
            OnImportCanceled?.Invoke(this, args.FileImportEventArgs);
        }

        /// <summary>
        /// Handles completion of a post procedure. Will add procedure result to gameobject and continue with procedures.
        /// call complete when done on all.
        /// </summary>
        /// <param name="sender">Sender reference of the invoking component.</param>
        /// <param name="args">Event arguments of procedure.</param>
        private void PostImportProcedure_ImportCompleted(object sender, PostImportProgressUpdate args)
        {
            UnregisterCallbacksFromProcedure(args.Procedure);
            ExecuteProcedures(args.FileImportEventArgs);
        }
        
        #endregion

        #region EventCallbackImplementaions

        /// <summary>
        ///  Registers logging to events provided by this service.
        /// </summary>
        private void RegisterLoggersForOwnEvents()
        {
            // These handlers read e.File.FullSystemPath, so every args raised through these events
            // needs File set.
            OnImportStarted += ImportStarted;
            OnImportProgress += ImportProgress;
            OnImportCompletedSuccessfully += ImportCompletedSuccessfully;
            OnImportFailed += ImportFailed;
            OnImportCanceled += ImportCanceled;
        }
        
        /// <summary>
        /// Handles import cancelation of the calrinia import service. Logs corresponding message.
        /// </summary>
        /// <param name="sender">Invoker of the event.</param>
        /// <param name="e">Event arguments of import depending functions.</param>
        private void ImportCanceled(object sender, FileImportEventArgs e)
        {
            CalnoDex.DebugLogWarning("Import canceled in " + e.ServiceName + " with file " + e.File.FullSystemPath, this);
        }

        /// <summary>
        /// Handles import failure of the calrinia import service. Logs corresponding message.
        /// </summary>
        /// <param name="sender">Invoker of the event.</param>
        /// <param name="e">Event arguments of import depending functions.</param>
        private void ImportFailed(object sender, FileImportEventArgs e)
        {
            CalnoDex.DebugLogWarning("Import failed in " + e.ServiceName + " with file " + e.File.FullSystemPath, this);
        }
        
        /// <summary>
        /// Handles import success of the calrinia import service. Logs corresponding message.
        /// </summary>
        /// <param name="sender">Invoker of the event.</param>
        /// <param name="e">Event arguments of import depending functions.</param>
        private void ImportCompletedSuccessfully(object sender, FileImportEventArgs e)
        {
            CalnoDex.DebugLog("Import completed with file " + e.File.FullSystemPath, this);
        }

        /// <summary>
        /// Handles import progresss of the calrinia import service. Does not log.
        /// </summary>
        /// <param name="sender">Invoker of the event.</param>
        /// <param name="e">Event arguments of import depending functions.</param>
        private void ImportProgress(object sender, FileImportEventArgs e)
        {
            // Since this update spans over multiple frames (Coroutines), we must not log progrss, but can use this as update.
            // We can determine wether to update a progressbar in this event using the progress value provided by the event args.
        }

        /// <summary>
        /// Handles import start of the calrinia import service. Logs corresponding message.
        /// </summary>
        /// <param name="sender">Invoker of the event.</param>
        /// <param name="e">Event arguments of import depending functions.</param>
        private void ImportStarted(object sender, FileImportEventArgs e)
        {
            CalnoDex.DebugLog("Import started with file " + e.File.FullSystemPath, this);
        }
        #endregion


        #region PostImportProcedures


        /// <summary>
        /// Registers individual post procedures to invoke after import corresponsing to the configuration of current import service.
        /// </summary>
        private void RegisterPostProcedures()
        {
            // Unity's bool check also treats a destroyed configuration as missing. Either way the
            // list stays empty, and imports complete with no post processing.
            if (!Configuration)
            {
                return;
            }
            
            foreach (var postProcedurConfig in Configuration.PostProcedureConfigurations)
            {
                // The cast throws if the type does not implement ICalriNiaPostImportProcedure. One
                // instance is created per configuration entry.
                ICalriNiaPostImportProcedure procedure = (ICalriNiaPostImportProcedure)System.Activator.CreateInstance(postProcedurConfig.PostImportProcedureImplementation);
                _procedures.Add(procedure);
            }
        }

        #endregion
    }

    /// <summary>
    /// Event arguments for file import depending actions.
    /// </summary>
    public class FileImportEventArgs : ImportEventArgs
    {
        public readonly Definitions.FileIOService.ICalriNiaFile File;
        
        /// <summary>
        /// The roots set is passed through by reference, not copied.
        /// </summary>
        public FileImportEventArgs(int importId, string serviceName, Definitions.FileIOService.ICalriNiaFile file, CustomImportServiceSettings settings, HashSet<GameObject> roots = null) : base(importId, serviceName, settings, roots)
        {
            File = file;
        }

        public override string ToString()
        {
            // File must be non-null, or this throws.
            return $"Id:{ImportId}, {File.FileName}";
        }
    }
}
