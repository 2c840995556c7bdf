/*
 * Routes CAD and 3D model files to format importers chosen by lowercased file extension, and
 * relays their results back to the import framework. InitializeSupportedImporters builds the
 * extension table on the main thread during Initialize. TryImport picks the first importer
 * registered for an extension, records an InternalCADImportTask and starts it. Importers report
 * back through the four callbacks wired in InitializeImporterForExtensions: progress, failure and
 * cancellation are parked in a concurrent set, and LateUpdate drains that set on the main thread,
 * dispatching each state and dropping ended tasks. Registration order decides which importer wins
 * an extension, so the table must exist before any import or extension query.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using CalriNia.Services.CADImportService.GLTF;
using CalriNia.Services.CADImportService.Peldevik;
using CalriNia.Services.CADImportService.UnityAssetBundle;
using CalriNia.Services.CADImportService.USD;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;
using ICalriNiaGeneralImportService = CalriNia.VeldeLin.Core.Services.ICalriNiaGeneralImportService;

namespace CalriNia.Services.CADImportService
{
    internal class CalriNiaCadImportService : BaseCalriNiaCustomImportService
    {
        /// <summary>
        /// All entries are lowercase, which matters because ToggleLicensedImporters removes them
        /// without lowercasing.
        /// </summary>
        private static readonly string[] LicensedExtensions = new[]
        {
            ".jt", ".stl", ".iam", ".ipt", ".catpart", ".catproduct", ".prt", ".stp", ".step",
            ".sldprt", ".sldasm", ".asm", ".par", ".psm", ".ifc"
        };

        /// <summary>
        /// Entries are removed only in LateUpdate, once their import is reported Failed or
        /// Canceled.
        /// </summary>
        private readonly List<InternalCADImportTask> _cadImportTasks = new List<InternalCADImportTask>();

        /// <summary>
        /// Importer callbacks add args here and LateUpdate dispatches and clears them each frame,
        /// hence a concurrent set.
        /// </summary>
        private readonly ConcurrentHashSet<FileImportEventArgs> _currentProgressesToMainThread =
            new ConcurrentHashSet<FileImportEventArgs>();

        private readonly CalriNiaCADImportServiceConfiguration _configuration;

        /// <summary>
        /// Keyed by lowercased extension with its dot; lists keep registration order and only index
        /// 0 is used. Null until the main-thread step of Initialize runs.
        /// </summary>
        private Dictionary<string, List<ICalriNiaImporter>> _supportedImporters;

        private readonly List<ICalriNiaImporter> _observableImporters = new List<ICalriNiaImporter>();

        public CalriNiaCadImportService(ICalriNiaGeneralImportService hostingService,
            BaseCalriNiaCustomImportServiceConfiguration configuration, Type appServiceInterfaceType)
            : base(hostingService, configuration, appServiceInterfaceType)
        {
            // Null when the configuration passed is of another type, and Configuration then
            // returns null.
            _configuration = configuration as CalriNiaCADImportServiceConfiguration;
        }

        protected override BaseCalriNiaCustomImportServiceConfiguration Configuration =>
            _configuration;

        /// <summary>
        /// Cancels every tracked task; CancelImport leaves the list unchanged, so enumerating it
        /// here is not disturbed.
        /// </summary>
        public override void Disable()
        {
            // To clear everything the import service currently imports
            foreach (var importId in _cadImportTasks.Select(t => t.ImportArguments.ImportId)) CancelImport(importId);
        }

        public override void CancelImport(int importId)
        {
            var importTask = _cadImportTasks.FirstOrDefault(t => t.ImportArguments.ImportId == importId);
            if (importTask == null)
            {
                Debug.LogWarning($"There is no import task for import ID: {importId}");

                return;
            }

            // Marking Canceled first makes a completion callback arriving afterwards return early
            // in OnImportCompleteInternal.
            importTask.ImportArguments.SetState(CustomImportState.Canceled);
            importTask.Importer.CancelImport(importId);
        }

        public override bool TryImport(ICalriNiaFile file, out FileImportEventArgs fileImportEventArgs,
            CustomImportServiceSettings settings = null)
        {
            CalnoDex.DebugLog("Trying to import...", this);

            // An ID is consumed even when the request is rejected below.
            var importId = GeneralImportService.RegisterNextImportId();

            var fileExtension = file != null ? file.Extension : "";
            // Settings may be replaced through ref before the args are built; the result is only
            // acted on after the null-file check, so a null file reports FileNotFound.
            var notSupportedSettings = !TryGetSettingsForNotDefinedSettings(ref settings, fileExtension);

            // Setup fileImportEventArgs for feedback
            fileImportEventArgs = new FileImportEventArgs(importId, nameof(CalriNiaCadImportService), file, settings);
            // An out parameter cannot be captured by a lambda, so the callback below uses this
            // copy.
            var startedArgs = fileImportEventArgs;

            // File is null, should never happen
            if (file == null)
            {
                fileImportEventArgs.RaiseException(new ImportException(ErrorCode.FileNotFound));
                fileImportEventArgs.SetState(CustomImportState.Failed);

                return false;
            }

            // Check if settings are not supported
            if (notSupportedSettings)
            {
                fileImportEventArgs.RaiseException(new ImportException(ErrorCode.SettingsNotFound));
                fileImportEventArgs.SetState(CustomImportState.Failed);

                return false;
            }

            // Check if file type is supported
            if (!TryToSelectSuitableImporter(file.Extension, out var importer))
            {
                fileImportEventArgs.RaiseException(new ImportException(ErrorCode.NoSuitableImporter));
                fileImportEventArgs.SetState(CustomImportState.Failed);

                return false;
            }

            // Create and start import task
            var importTask = new InternalCADImportTask(fileImportEventArgs, importer);
            _cadImportTasks.Add(importTask);
            importTask.StartImportTask();

            // Started is dispatched on a later main-thread pass, after the importer has already
            // been started.
            RunOnMainThread(() => { HandleImportState(this, startedArgs, CustomImportState.Started); });

            return true;
        }

        /// <summary>
        /// Enabling needs ".fbx" registered first, otherwise the indexer throws, and appends that
        /// importer again on every call. Disabling drops each extension's whole entry, including
        /// any other importer under it.
        /// </summary>
        public void ToggleLicensedImporters(bool enable)
        {
            if (enable)
            {
                var licensedImporter = _supportedImporters[".fbx"][0];

                foreach (var extension in LicensedExtensions)
                {
                    var lowerExtension = extension.ToLower();

                    if (!_supportedImporters.ContainsKey(lowerExtension))
                        _supportedImporters.Add(lowerExtension, new List<ICalriNiaImporter>());

                    _supportedImporters[lowerExtension].Add(licensedImporter);
                }
            }
            else
            {
                foreach (var extension in LicensedExtensions)
                {
                    _supportedImporters.Remove(extension);
                }
            }
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Make sure that both the supported list (and the supported extensions)
            // are initialized in Unity's main thread
            RunOnMainThread(() =>
            {
                InitializeSupportedImporters();

                // Signalled only after the table exists, since TryImport and SupportsFileExtension
                // read it.
                OnInitializationCompletedSuccessfully();
            });
        }

        public override void Reset()
        {
            foreach (var kvp in _supportedImporters)
            {
                foreach (var importer in kvp.Value)
                {
                    // The EvdaRex importer appears under ".fbx", ".obj" and 15 licensed extensions,
                    // so it is reset 17 times per call.
                    if(!importer.IsInitialized) continue;
                    
                    importer.ResetImporter();
                }
            }

        }

        public override void LateUpdate()
        {
            base.LateUpdate();

            foreach (var importer in _observableImporters)
            {
                importer.ObserveUpdate();
            }

            foreach (var progress in _currentProgressesToMainThread)
            {
                // Only Executing, Failed and Canceled args are added by the callbacks below; one
                // that has since reached FinishedSuccess is not dispatched here.
                if (progress.State == CustomImportState.FinishedSuccess) continue;
                if (progress.State is CustomImportState.Failed or CustomImportState.Canceled)
                {
                    // After removal, a later CancelImport for this ID only logs a warning.
                    _cadImportTasks.RemoveAll(t => t.ImportArguments.ImportId == progress.ImportId);
                }

                HandleImportState(this, progress, progress.State);
            }

            bool cleared;
            do
            {
                cleared = _currentProgressesToMainThread.TryClear();
            } while (!cleared);
        }

        /// <summary>
        /// Exact, case-sensitive key lookup: pass a lowercased extension with its dot, such as
        /// ".step"; ".STEP" returns false here although TryImport accepts it. Throws if called
        /// before initialization has built the table.
        /// </summary>
        public bool SupportsFileExtension(string extension)
        {
            return _supportedImporters.ContainsKey(extension);
        }

        private void InitializeSupportedImporters()
        {
            _supportedImporters = new Dictionary<string, List<ICalriNiaImporter>>();

            // NameToLayer returns -1 when no layer with this name is defined. EvdaRexImporter gets
            // the default layer 0 instead.
            int importLayer = LayerMask.NameToLayer("ImportLayer");

            //The order of initializing the importers is crucial because of the intersection of imported formats.
            ICalriNiaImporter importer = new UnityAssetBundleImporter();
            InitializeImporterForExtensions(importer, new[] { ".manifest" }, importLayer);

            importer = new EvdaRexImporter();
            InitializeImporterForExtensions(importer, new[] { ".fbx", ".obj" });

            // Must follow EvdaRexImporter: the licensed extensions reuse the importer at index 0
            // under ".fbx".
            ToggleLicensedImporters(true);

            importer = new GltfImporter();
            InitializeImporterForExtensions(importer, new[] { ".gltf", ".glb" }, importLayer);

            importer = new CalriNia3DImporter();
            InitializeImporterForExtensions(importer, new[] { ".peldevik" }, importLayer);

            importer = new USDImporter();
            InitializeImporterForExtensions(importer, new[] { ".usd", ".usda", ".usdc" }, importLayer);
        }

        /// <summary>
        /// Every importer reports into the same four handlers below. An importer added to an
        /// extension that already has one is appended behind it and is never selected for that
        /// extension.
        /// </summary>
        private void InitializeImporterForExtensions(ICalriNiaImporter importer, string[] extensions,
            int importLayer = 0)
        {
            importer.Initialize(importLayer,
                OnImportCompleteInternal,
                OnImportProgressInternal,
                OnImportFailedInternal,
                OnImportCanceledInternal);
            if (importer.ObserveOnUpdate)
            {
                _observableImporters.Add(importer);
            }

            foreach (var extension in extensions)
            {
                var lowerExtension = extension.ToLower();

                if (!_supportedImporters.ContainsKey(lowerExtension))
                    _supportedImporters.Add(lowerExtension, new List<ICalriNiaImporter>());

                _supportedImporters[lowerExtension].Add(importer);
            }
        }

        /// <summary>
        /// Uses the invariant culture, so ".STEP" finds ".step"; the first registered importer
        /// wins, for example EvdaRexImporter for ".fbx". An empty list gives the same false result
        /// as an unknown extension.
        /// </summary>
        private bool TryToSelectSuitableImporter(string extension, out ICalriNiaImporter result)
        {
            CalnoDex.DebugLog("Selecting importer for file type...", this);

            if (!_supportedImporters.ContainsKey(extension.ToLowerInvariant()))
            {
                result = null;

                return false;
            }

            ICalriNiaImporter selectedImporter = null;
            var supportedImporters = _supportedImporters[extension.ToLowerInvariant()];

            if (supportedImporters.Count > 0) selectedImporter = supportedImporters[0];

            result = selectedImporter;

            CalnoDex.DebugLog($"Selected importer {selectedImporter}", this);

            return result != null;
        }

        /// <summary>
        /// Other states are dropped; LateUpdate dispatches the queued Executing updates.
        /// </summary>
        private void OnImportProgressInternal(FileImportEventArgs args)
        {
            if (args.State == CustomImportState.Executing)
                if (!_currentProgressesToMainThread.Contains(args)) _currentProgressesToMainThread.TryAdd(args);
        }

        private void OnImportCompleteInternal(FileImportEventArgs args)
        {
            // If the import was canceled, there is no need for further import activity
            if (args.State == CustomImportState.Canceled) return;

            // Each root's transform is recorded before its settings run. The first failing root
            // marks the import Failed and stops: later roots are skipped and ExecuteProcedures
            // never runs.
            foreach (var rootGameObject in args.RootGameObjects)
            {
                var transformInfo = new TransformInfo(rootGameObject.transform);
                args.OriginalTransformations[rootGameObject.transform] = transformInfo;

                if (!args.Settings.TryExecuteSettings(rootGameObject, out var exception))
                {
                    args.SetState(CustomImportState.Failed);
                    args.RaiseException(exception);

                    if (!_currentProgressesToMainThread.Contains(args)) _currentProgressesToMainThread.TryAdd(args);

                    return;
                }
            }
            
            ExecuteProcedures(args);
        }

        private void OnImportFailedInternal(FileImportEventArgs args)
        {
            // Whatever the importer's cause, the generic ImportFailed code is raised; LateUpdate
            // then removes the task and dispatches Failed.
            args.RaiseException(new ImportException(ErrorCode.ImportFailed));
            args.SetState(CustomImportState.Failed);

            if (!_currentProgressesToMainThread.Contains(args)) _currentProgressesToMainThread.TryAdd(args);
        }

        /// <summary>
        /// Handled like a failure, with the ImportCanceled code and Canceled state.
        /// </summary>
        private void OnImportCanceledInternal(FileImportEventArgs args)
        {
            args.RaiseException(new ImportException(ErrorCode.ImportCanceled));
            args.SetState(CustomImportState.Canceled);

            if (!_currentProgressesToMainThread.Contains(args)) _currentProgressesToMainThread.TryAdd(args);
        }
    }
}
