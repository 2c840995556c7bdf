/*
 * Turns each finished CAD import into a registered assembly and keeps that registry in step with
 * model deletions. When the import progress handler reports completion, the last imported root is
 * checked for asset bundle compatibility and scanned for its parts, tools and prefabs. The result
 * is wrapped with tooltip, attachment, modular system and work time objects and stored by its
 * import ID. Scene deletion events bracket each deletion with IsDeletingAFile, so imports that
 * finish meanwhile are ignored. Entries for the deleted model are dropped, stale entries are
 * purged afterwards, and listeners hear of each step through the import and deletion events.
 */
using DG.Tweening;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.InputFeatures;
using CalriNia.VeldeLin.Definitions.FileIOService;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.Core.Definitions.Compatibility;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.Tools;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Tools.Scanning;
using CalriNia.Assembly.Tools.Wiping;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Zenject;

namespace CalriNia.Assembly.Utilities
{
    public class AssemblyImporter : MonoBehaviour
    {
        /// <summary>
        /// Injected by Zenject; Start subscribes to the progress handler and scene view manager, so
        /// these must be bound before Start runs.
        /// </summary>
        [Inject] private CADImportProgressHandler _importerProgressHandler;
        [Inject] private SceneViewManager _sceneViewManager;
        [Inject] private ObjectVisualizer _objectVisualizer;
        [Inject] private WorkTimeSystem.Factory _workTimeTrackerFactory;

        [SerializeField] private AudioSource _audioSource;

        /// <summary>
        /// Raised after the compatibility check passes and before the assembly data is built.
        /// </summary>
        public EventHandler OnInitializingImportStarted;
        /// <summary>
        /// Raised last in OnImported, once the data is registered, marked initialized and its screw
        /// boxes are set up.
        /// </summary>
        public EventHandler<AssemblyImportData> OnImportFinished;

        #region Prefabs
        [SerializeField, Header("Prefabs")] private GameObject _toolTipPrefab;
        [SerializeField] private GameObject _colliderPrefab;
        [FormerlySerializedAs("_tablePinPrefab")][SerializeField] private GameObject _tableLockPrefab;

        [SerializeField, Header("Modular System Training Prefabs (Project References)")] private GameObject _snapSpotPrefab;
        [SerializeField] private GameObject _visualCheckPrefab;
        [SerializeField] private GameObject _scanCodePrefab;
        [SerializeField] private GameObject _wipePrefab;
        [SerializeField] private GameObject _mediaInfoPrefab;
        [SerializeField] private GameObject _kinematicInteractionPrefab;
        #endregion

        #region Sounds
        [SerializeField, Header("Sounds")] private AudioClip _onGrabSound;
        [SerializeField] private AudioClip _onGrabReleaseSound;
        [SerializeField] private AudioClip _onScrewingSound;



        #endregion

        /// <summary>
        /// Registry of initialized assemblies keyed by import ID. SortedDictionary keeps
        /// enumeration, and so GetImportedAssemblies, in ascending ID order. Add throws on a
        /// repeated ID.
        /// </summary>
        [Space]
        private SortedDictionary<int, AssemblyImportData> _importedAssemblyIDs = new();

        public AssemblyImportData CurrentAssemblyImportData { get; private set; }

        /// <summary>
        /// The bool is true when the removed entry's root object was that of the assembly active in
        /// AppManager when the deletion started.
        /// </summary>
        public event Action<AssemblyImportData, bool> OnAssemblyFileDeleted;

        /// <summary>
        /// Static, so subscribers hear it from any importer instance; raised only when the registry
        /// goes from having entries to having none.
        /// </summary>
        public static event Action OnAllAssemblyFilesDeleted;

        /// <summary>
        /// True when the registry holds at least one entry; the pattern also yields false for a
        /// null dictionary.
        /// </summary>
        public bool HasImportedAssemblies => _importedAssemblyIDs is { Values: { Count: > 0 } } && _importedAssemblyIDs.Values.Any();
        public bool IsDeletingAFile { get; private set; }


        /// <summary>
        /// Constant false, so folder generation in Start depends only on the AppManager setting.
        /// </summary>
        public static bool IsIxvivanBuild => false;

        /// <summary>
        /// Hooks up the import and deletion handlers, then optionally creates the assembly folders
        /// on disk.
        /// </summary>
        private void Start()
        {
            _importerProgressHandler.ImportCompleted += ARESImporter_OnFinishedImport;
            _sceneViewManager.DeletingModelStarted += SceneViewManager_OnModelDeletionStart;
            _sceneViewManager.Registry.AfterModelDeleted += SceneViewManager_OnModelDeletionDone;

            if (Singleton<AppManager>.Instance.AutogenerateAssemblyFolders || IsIxvivanBuild)
            {
                AssemblyFileIOUtilities.GenerateAssemblyFolders();
            }
        }

        /// <summary>
        /// Purges entries whose root object no longer exists, such as roots destroyed along with
        /// their model. Keys are collected first and removed after the loop, since a
        /// SortedDictionary may not be changed while it is enumerated. An entry that throws while
        /// being checked is logged and is neither counted nor removed. If no entry proves valid,
        /// the all-deleted event fires; for example, with two entries where one is removed as
        /// invalid and one throws, cnt stays 0.
        /// </summary>
        private void VerifyRemainingAssemblies()
        {
            if (!HasImportedAssemblies) return;

            int cnt = 0;
            var invalidKeys = new List<int>();
            foreach (var keyValuePair in _importedAssemblyIDs)
            {
                try
                {
                    if (keyValuePair.Value.AssemblyConfigInfo.RootObject != null)
                    {
                        cnt++;
                        continue;
                    }
                    invalidKeys.Add(keyValuePair.Key);
                }
                catch (Exception e)
                {
                    Debug.LogError($"Could not validate Assembly with Import Index '{keyValuePair.Key}':{e.AggregateMessages()}");
                }
            }

            foreach (var key in invalidKeys)
            {
                _importedAssemblyIDs.Remove(key);
                Debug.LogWarning($"Found and removed an invalid Assembly reference (ID: '{key}')");
            }

            if (cnt == 0)
                CheckForRemainingAssemblyFiles(hadImportedAssemblies: true);
        }

        /// <summary>
        /// async void handler: everything after the await runs later, while the deleted entry is
        /// still in the registry.
        /// </summary>
        private async void SceneViewManager_OnModelDeletionStart(SceneFileInfo sceneFileInfo)
        {
            // Set before any await so that imports finishing during the deletion are skipped by
            // the import handler.
            IsDeletingAFile = true;
            // Captured before removal so the all-deleted event reflects whether anything was
            // registered when the deletion began.
            bool hadImportedAssemblies = HasImportedAssemblies;
            if (_importedAssemblyIDs.Count > 0)
            {
                int deletedId = sceneFileInfo.LocalModelData.ImportID;
                bool result = _importedAssemblyIDs.ContainsKey(deletedId);
                _importedAssemblyIDs.TryGetValue(deletedId, out var assemblyData);
                // Only initialized entries are ended and removed; an unknown ID leaves the
                // registry unchanged.
                if (result && assemblyData.IsInitialized)
                {
                    // Computed before the training await by comparing the root transform of this
                    // entry with that of the active assembly.
                    bool isCurrentAssembly = AppManager.IsAssemblyActive && assemblyData.AssemblyConfigInfo.RootObject == AppManager.CurrentAssemblyData.AttachmentManager.AssemblyConfigInfo.RootObject;

                    if (AppManager.CurrentAppMode == AppMode.Training)
                    {
                        // Training is ended on the entry before it leaves the registry.
                        await _importedAssemblyIDs[deletedId].AttachmentManager.EndTrainingModeAsync();
                    }

                    _importedAssemblyIDs.Remove(deletedId);
                    OnAssemblyFileDeleted?.Invoke(assemblyData, isCurrentAssembly);
                }
            }

            // Also reached when the registry was already empty; in that case hadImportedAssemblies
            // is false and nothing is raised.
            if (_importedAssemblyIDs.Count == 0)
                CheckForRemainingAssemblyFiles(hadImportedAssemblies);
        }

        /// <summary>
        /// Clears the deletion flag only after the extra frames, then purges entries whose roots
        /// were destroyed with the model.
        /// </summary>
        private async void SceneViewManager_OnModelDeletionDone(object sender, SceneFileInfo e)
        {
            await Task.Yield();
            await Task.Yield(); // To ensure all Scene GameObjects to be destroyed (For Example Pallets)
            IsDeletingAFile = false;
            VerifyRemainingAssemblies();
        }

        private void CheckForRemainingAssemblyFiles(bool hadImportedAssemblies)
        {
            if (hadImportedAssemblies)
                OnAllAssemblyFilesDeleted?.Invoke();
        }

        /// <summary>
        /// Yields once before reading the flag, so a deletion that starts in the same frame is
        /// still seen.
        /// </summary>
        private async void ARESImporter_OnFinishedImport(object sender, CADImportProgressContainer importProgressContainer)
        {
            await Task.Yield();

            if (IsDeletingAFile)
            {
                // During a deletion the import is dropped; a warning is logged only when the last
                // root carries an AssemblyRoot.
                bool isInitializedAssemblyFileWithoutUserPermissions = importProgressContainer.Roots.Last().gameObject.GetComponent<AssemblyRoot>();
                if (isInitializedAssemblyFileWithoutUserPermissions)
                {
                    Debug.LogWarning("Deleting an Assembly File without Initialization..");
                }
                return;
            }

            var fileName = importProgressContainer.Arguments.File.FileName;
            // The last root of the import is taken as the assembly's parent object.
            var goAssemblyRoot = importProgressContainer.Roots.Last()?.gameObject;
            int aresImportId = importProgressContainer.Arguments.ImportId;

            OnImported(goAssemblyRoot, fileName, aresImportId);
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the registry.
        /// </summary>
        public List<AssemblyImportData> GetImportedAssemblies()
        {
            return _importedAssemblyIDs.Values.ToList();
        }

        /// <summary>
        /// Builds and registers one assembly, and the order matters. Config info feeds the tooltip
        /// manager, both feed the attachment manager, and all three feed the modular system
        /// manager. The work time tracker needs the finished data object, and AssemblyRoot.Init
        /// receives it with the tracker already set. An incompatible bundle returns before any
        /// event fires or anything is registered.
        /// </summary>
        private void OnImported(GameObject goParent, string fileName, int aresImportID)
        {
            //Check AssetBundle Version for Compatibility
            if (!CompatibilityManager.CheckAssetBundleCompatibility(goParent, out var assemblyVersion, out var compatibilityResult))
            {
                return;
            }

            OnInitializingImportStarted?.Invoke(this, EventArgs.Empty);
            var assemblyConfigInfo = GetAssemblyConfigData(goParent, fileName, assemblyVersion);
            var toolTipManager = new ToolTipManager(assemblyConfigInfo.ToolTipPrefab);
            var attachmentManager = new AttachmentManager(assemblyConfigInfo, toolTipManager);
            var modularSystemManager = new ModularSystemManager(attachmentManager, assemblyConfigInfo, toolTipManager, Singleton<AppManager>.Instance.HidePreviousStepsInAdminMode);
            var importedAssemblyData = new AssemblyImportData
            {
                ImportId = aresImportID,
                FileName = fileName,
                Version = assemblyVersion.ToString(),
                Compatibility = compatibilityResult,
                AssemblyConfigInfo = assemblyConfigInfo,
                AttachmentManager = attachmentManager,
                ModularSystemManager = modularSystemManager,
            };

            var tracker = _workTimeTrackerFactory.Create(modularSystemManager, importedAssemblyData);
            importedAssemblyData.WorkTimeSystem = tracker;

            // A root without an AssemblyRoot is still registered, just with no AssemblyRoot
            // assigned.
            if (goParent.TryGetComponent<AssemblyRoot>(out var assemblyRoot))
            {
                importedAssemblyData.AssemblyRoot = assemblyRoot;
                assemblyRoot.Init(importedAssemblyData);
            }

            // Registered and marked initialized only after all managers exist, which the deletion
            // handler relies on before ending training.
            _importedAssemblyIDs.Add(importedAssemblyData.ImportId, importedAssemblyData);
            CurrentAssemblyImportData = importedAssemblyData;
            CurrentAssemblyImportData.IsInitialized = true;

            // Screw boxes receive the import ID after registration.
            foreach (var screwBox in assemblyConfigInfo.ScrewBoxes)
                screwBox.Initialize(aresImportID);

            OnImportFinished?.Invoke(this, importedAssemblyData);
        }

        /// <summary>
        /// Collects everything the assembly managers need from the imported hierarchy, including
        /// inactive children so parts hidden at import still count. Rigid parts, counterparts,
        /// virtual attachables, screws, screw counterparts and screw boxes are sorted by GroupID.
        /// Screwdrivers, scanners, rags, tools and kinematic objects keep hierarchy order.
        /// </summary>
        private AssemblyConfigInfo GetAssemblyConfigData(GameObject goParent, string fileName, Version version)
        {
            var aci = new AssemblyConfigInfo
            {
                FileName = fileName,
                VersionNumber = version.ToString(),
                RootObject = goParent.transform,
                AudioSource = _audioSource,
                ObjectVisualizer = _objectVisualizer,
                ColliderPrefab = _colliderPrefab,
                TableLockPrefab = _tableLockPrefab,
                ToolTipPrefab = _toolTipPrefab,
                OnGrabReleaseSound = _onGrabReleaseSound,
                OnGrabSound = _onGrabSound,
                OnScrewingSound = _onScrewingSound,
                SnapSpotPrefab = _snapSpotPrefab,
                VisualCheckPrefab = _visualCheckPrefab,
                ScanSpotPrefab = _scanCodePrefab,
                WipeAreaPrefab = _wipePrefab,
                MediaInfoPrefab = _mediaInfoPrefab,
                KinematicInteractionPrefab = _kinematicInteractionPrefab,
            };

            aci.RigidCounterParts = goParent.GetComponentsInChildren<RigidCounterPart>(true)
                .OrderBy(x => x.GroupID)
                .ToList();
            aci.RigidParts = goParent.GetComponentsInChildren<RigidPart>(true)
                .OrderBy(x => x.GroupID)
                .ToList();
            aci.VirtualAttachables = goParent.GetComponentsInChildren<VirtualAttachable>(true)
                .OrderBy(x => x.GroupID)
                .ToList();
            aci.Screws = goParent.GetComponentsInChildren<Screw>(true)
                .OrderBy(x => x.GroupID)
                .ToList();
            aci.ScrewCounterParts = goParent.GetComponentsInChildren<ScrewCounterPart>(true)
                .OrderBy(x => x.GroupID)
                .ToList();
            aci.ScrewBoxes = goParent.GetComponentsInChildren<ScrewBox>(true)
                .OrderBy(x => x.GroupID)
                .ToList();
            aci.ScrewDrivers = goParent.GetComponentsInChildren<ScrewDriver>(true)
                .ToList();
            aci.Scanner = goParent.GetComponentsInChildren<Scanner>(true)
                .ToList();
            aci.CleaningRags = goParent.GetComponentsInChildren<CleaningRag>(true)
                .ToList();
            aci.Tools = goParent.GetComponentsInChildren<ToolBase>(true)
                .ToList();
            aci.KinematicObjects = goParent.GetComponentsInChildren<KinematicObject>(true)
                .ToList();


            // Only bundles of exactly this version take the legacy path; for other versions this
            // method does not assign ClonesOfGrabbables.
            if (version.CompareTo(CompatibilityManager.VERSION_2022_1_0_0) == 0)
            {
                //Legacy Cloned Grabbables
                Debug.LogWarning($"The AssetBundle was created for an older Assembly Extension Version and has limited compatibility: {CompatibilityManager.VERSION_2022_1_0_0}");
                // Without the includeInactive flag, only active grabbers are found.
                var customGrabbers = goParent.GetComponentsInChildren<CustomGrabber>();
                var dict = new SortedDictionary<CustomGrabber, Transform>();

                for (var i = 0; i < customGrabbers.Length; i++)
                {
                    // For example, a grabber named "Lid(Clone)" becomes "Lid" and is mapped to an
                    // object named "Lid" that has a MeshFilter and no CustomGrabber of its own; if
                    // no such object exists, it maps to null.
                    string originalName = customGrabbers[i].name.Replace("(Clone)", "");
                    var originalGameObject = goParent.GetComponentsInChildren<Transform>().FirstOrDefault(c => c.gameObject.name == originalName && c.gameObject.GetComponent<MeshFilter>() && c.gameObject.GetComponent<CustomGrabber>() == null)?.transform;
                    customGrabbers[i].name = originalName;
                    dict.Add(customGrabbers[i], originalGameObject);
                }

                aci.ClonesOfGrabbables = new Dictionary<CustomGrabber, Transform>(dict);
            }

            return aci;
        }
    }
}
