/*
 * Keeps one Metadata entry per model root name, fills it from the provider service's import-state
 * and ready events and from saved project JSON, and links each entry to the SceneFileInfo
 * instances it describes. Metadata that cannot yet be tied to a loaded scene file waits in pending
 * queues, which are keyed by hierarchy tree, by root Guid or by remote request and guarded by two
 * locks, until ModelImportFinished delivers a file that matches. Selection changes look up the
 * selected element's properties, mark their favorites and raise SelectedMetadataPropertiesChanged.
 * Favorites are a map from properties Guid to property keys, read from and written to a JSON file
 * in a Metadata folder that Start creates after the services are resolved and the handlers are
 * registered.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.Metadata;
using CalriNia.ARES.Systems.Metadata.DataBinding;
using CalriNia.ARES.Systems.Metadata.Multiuser;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Utilities.LogUtils;
using CalriNia.Services.FileIOService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MetadataProviderService;
using JetBrains.Annotations;
using ModestTree;
using Newtonsoft.Json;
using UnityEngine;
using Zenject;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Systems.Hierarchy
{
    using Metadata = CalriNia.Services.MetadataProviderService.Metadata;

    /// <summary>
    /// MonoBehaviour whose dependencies come from two sources: Zenject injects the mediator and
    /// model fields, and the hierarchy, selection and provider services are fetched from CalnoDex
    /// in Start.
    /// </summary>
    public class MetadataManager : MonoBehaviour
    {
        /// <summary>
        /// Combined with MetadataDirectoryPath in InitializeFolderAsync to give
        /// MetadataFavoritesPath.
        /// </summary>
        private const string FAVORITES_FILE_NAME = "Favorites.json";

        /// <summary>
        /// Raised only by OnSelectedMetadataPropertiesChanged; the element is null for an empty
        /// selection and the properties are null unless the selected element resolved to a
        /// properties entry.
        /// </summary>
        public event Action<MetadataSelectionStatus, HierarchyTreeElement, MetadataProperties> SelectedMetadataPropertiesChanged;
        /// <summary>
        /// Raised at the end of AddProcessedMetadataToCollection, both for a new entry and when
        /// instances were merged into an existing one; the argument is the incoming object, not the
        /// stored entry.
        /// </summary>
        public event Action<Metadata> MetadataAdded;
        /// <summary>
        /// Raised only from RemoveMetadataFromCollection when an entry's last instance goes;
        /// DeleteRemoteMetadata's direct removal and ClearAllMetadata do not raise it.
        /// </summary>
        public event Action<Guid, string> MetadataRemoved;
        public event Action<MetadataProperty> FavoriteAdded;
        public event Action<MetadataProperty> FavoriteRemoved;

        /// <summary>
        /// Null until InitializeServices runs in Start, and stays null if the service is not
        /// registered; the code that uses it checks for null first.
        /// </summary>
        public CalriniaMetadataProviderService MetadataProviderService { get; private set; }
        public bool AreMetadataEnabled
        {
            get
            {
                // The property pattern yields false when the injected model is null, so a missing
                // model counts as disabled.
                return _metadataModel is { AreMetadataEnabled: true };
            }
        }

        /// <summary>
        /// Starts as a placeholder in state None; UpdateSelectedMetadataProperties later sets it to
        /// the entry that was found, or to null.
        /// </summary>
        [field: SerializeField] public Metadata SelectedMetadata { get; private set; } = new Metadata { ImportState = MetadataImportState.None };
        /// <summary>
        /// Keyed by Metadata.Name, which the matching code compares with HierarchyTree.Name, so
        /// each model name holds one entry and that entry lists every SceneFileInfo that uses it.
        /// </summary>
        public Dictionary<string, Metadata> MetadataCollection { get; private set; } = new();

        [Tooltip("If any Metadata is currently still being processed by the Metadata Provider Service (from an imported Evdarex Model).")]
        public bool IsProcessingMetadata
        {
            get
            {
                if (MetadataCollection is { Count: > 0 })
                {
                    // Any placeholder added in the Processing state keeps this true until a later
                    // state overwrites it or the entry is purged.
                    return MetadataCollection.Values.Any(metadata => metadata.ImportState == MetadataImportState.Processing);
                }

                return false;
            }
        }

        public bool HasAnyMetadata => MetadataCollection is { Count: > 0 };

        /// <summary>
        /// Counts only the two local queues; remote requests are counted separately by
        /// PendingRemoteMetadataCount.
        /// </summary>
        public bool HasPendingLocalMetadata => PendingLocalMetadataCount != 0;

        [Tooltip("The amount of Metadata loaded from a Space or Evdarex File that is waiting to be associated to a Scene File Info.")]
        public int PendingLocalMetadataCount
        {
            get
            {
                // Takes the same lock the queue methods take, so the count never reads a
                // dictionary while it is being changed.
                lock (_localMetadataQueueLockObject)
                {
                    int evdarexMetadataCount = _pendingEvdarexMetadata?.Count ?? 0;
                    // Counts Guid keys, not queued items: two Metadata with the same Id share one
                    // key and add 1, not 2.
                    int spaceMetadataCount = _pendingSpaceMetadata?.Count ?? 0;
                    return evdarexMetadataCount + spaceMetadataCount;
                }
            }
        }

        [Tooltip("The amount of Metadata loaded from a Space File that is waiting to be associated to a Scene File Info.")]
        public int PendingRemoteMetadataCount
        {
            get
            {
                lock (_remoteMetadataQueueLockObject)
                {
                    // The lock is reentrant for the same thread, so
                    // CheckPendingRemoteMetadataForMatch can read this while it already holds the
                    // lock.
                    return _pendingRemoteMetadata?.Count ?? 0;
                }
            }
        }

        /// <summary>
        /// Filled by MetadataProviderService_MetadataReady when no confirmed scene file matched;
        /// the entry is removed once TryMatchPendingEvdarexMetadata finds the same tree.
        /// </summary>
        private Dictionary<HierarchyTree, Metadata> _pendingEvdarexMetadata = new();
        /// <summary>
        /// Grouped by Metadata.Id because matching compares that Id with the
        /// HierarchyTreeElementIdentifier of a scene file's root elements.
        /// </summary>
        private Dictionary<Guid, List<Metadata>> _pendingSpaceMetadata = new();
        /// <summary>
        /// Guards both local queues, _pendingEvdarexMetadata and _pendingSpaceMetadata.
        /// </summary>
        private readonly object _localMetadataQueueLockObject = new();

        /// <summary>
        /// A key matches a scene file when MetadataRequest.Equals(sceneFileInfo) returns true;
        /// entries are not removed when they match, only by ClearPendingRemoteMetadata.
        /// </summary>
        private Dictionary<MetadataRequest, Metadata> _pendingRemoteMetadata = new();
        private readonly object _remoteMetadataQueueLockObject = new();

        [Inject] private SceneManagementMediator _sceneManagementMediator;
        /// <summary>
        /// Injected and also serialized; OnDestroy resets its values and its static enabled-state
        /// event drives MetadataModel_MetadataEnabledStateChanged.
        /// </summary>
        [SerializeField, Inject] private MetadataModel _metadataModel;
        /// <summary>
        /// One container is reused for every abort prompt, and its button callbacks are reassigned
        /// each time it is shown.
        /// </summary>
        [SerializeField] private ARESConfirmationNotificationContainer _abortAwaitingMetadataConfirmation;

        [Tooltip("Indicates whether verbose logging is enabled (some Debug.Log calls with additional information).")]
        [SerializeField] private bool _enableVerboseLogging;

        /// <summary>
        /// Written only in OnSelectedMetadataPropertiesChanged, before the event fires, so
        /// listeners can read it.
        /// </summary>
        [field: SerializeField] public MetadataProperties SelectedMetadataProperties { get; private set; }

        /// <summary>
        /// Both paths are set once the folder step in Start finishes; until then they are null.
        /// </summary>
        public string MetadataDirectoryPath { get; private set; }
        public string MetadataFavoritesPath { get; private set; }

        private CalriNiaHierarchyService _hierarchyService;
        private ICalriNiaSelectionService _selectionService;
        /// <summary>
        /// Static and fetched each time AbortAwaitingMetadataConfirmationTrigger runs, not in
        /// InitializeServices.
        /// </summary>
        private static ICalriNiaNotificationService _notificationService;

        /// <summary>
        /// Maps a MetadataProperties Id to the keys of its favorite properties; LoadFavoritesAsync
        /// replaces the whole dictionary, and every change is written back by SaveFavoritesAsync.
        /// </summary>
        private Dictionary<Guid, HashSet<string>> _favoritesLookup = new();

        /// <inheritdoc/>
        public async void Start()
        {
            // Waits until CalnoDex reports that every service is ready. If the wait is cancelled
            // because this object is destroyed, the error is logged and execution still continues
            // to the setup below.
            if (!CalnoDex.AreAllServicesInitialized)
            {
                try
                {
                    await UniTask.WaitUntil(() => CalnoDex.AreAllServicesInitialized, cancellationToken: this.GetCancellationTokenOnDestroy());
                }
                catch (OperationCanceledException)
                {
                    Debug.LogError($"[{nameof(MetadataManager)}] Could not be initialised as not all services were initialised first..");
                }
            }

            // Services must be resolved before RegisterEvents, which subscribes to
            // _selectionService and MetadataProviderService.
            InitializeServices();
            RegisterEvents();

            // Load (or create) the folder for Metadata exporting/importing.
            await InitializeFolderAsync();

            // Not awaited, so Start returns before the file is read; _favoritesLookup keeps its
            // empty default until the read completes.
            LoadFavoritesAsync(MetadataFavoritesPath);
        }

        /// <inheritdoc cref="MonoBehaviour.OnDestroy"/>
        private void OnDestroy()
        {
            if (_metadataModel != null)
            {
                // Clears state on the shared model asset before the handlers are detached.
                _metadataModel.ResetScriptableObjectValues();
            }

            UnregisterEvents();
        }

        private void InitializeServices()
        {
            _hierarchyService = CalnoDex.GetService<CalriNiaHierarchyService>();
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();

            MetadataProviderService = CalnoDex.GetService<CalriniaMetadataProviderService>();

            // Copies this component's verbose flag to the provider service, which may be null at
            // this point.
            PropagateVerboseLoggingState(_enableVerboseLogging);
        }

        private void RegisterEvents()
        {
            // MetadataModel.MetadataEnabledStateChanged is static, so it is accessed through the
            // type and not the injected instance.
            MetadataModel.MetadataEnabledStateChanged += MetadataModel_MetadataEnabledStateChanged;

            _selectionService.SelectionChangedEvent += SelectionService_SelectionChangedEvent;
            _sceneManagementMediator.ModelImportFinished += SceneManagementMediator_ModelImportFinished;
            _sceneManagementMediator.BeforeModelDeleted += SceneManagementMediator_BeforeModelDeleted;

            // Without the provider no import-state or ready events arrive, so only saved project
            // data can fill the collection.
            if (MetadataProviderService != null)
            {
                MetadataProviderService.MetadataImportStateChanged += MetadataProviderService_MetadataImportStateChanged;
                MetadataProviderService.MetadataReady += MetadataProviderService_MetadataReady;
            }
            else
            {
                Debug.LogError($"[{nameof(MetadataManager)}] Could not find the 'CalriniaMetadataProviderService', make sure it is enabled and assigned to the Configuration Profile for your current Testing Mode (None/OnPremise/Cloud)..");
            }
        }

        private void UnregisterEvents()
        {
            // The static event is detached first and without a null check; the instance sources
            // below are guarded because Start may not have reached them.
            MetadataModel.MetadataEnabledStateChanged -= MetadataModel_MetadataEnabledStateChanged;

            if (MetadataProviderService != null)
            {
                MetadataProviderService.MetadataImportStateChanged -= MetadataProviderService_MetadataImportStateChanged;
                MetadataProviderService.MetadataReady -= MetadataProviderService_MetadataReady;
            }

            if (_selectionService != null)
            {
                _selectionService.SelectionChangedEvent -= SelectionService_SelectionChangedEvent;
            }

            if (_sceneManagementMediator != null)
            {
                _sceneManagementMediator.ModelImportFinished -= SceneManagementMediator_ModelImportFinished;
                _sceneManagementMediator.BeforeModelDeleted -= SceneManagementMediator_BeforeModelDeleted;
            }
        }

        /// <summary>
        /// Tries to retrieve metadata information for the Metadata Folder, creating it if needed.
        /// </summary>
        private async UniTask InitializeFolderAsync()
        {
            // Waits for the folder to exist before either path is set, so the favorites path
            // always points into an existing directory.
            string metadataFolderPath = await CreateMetadataFolderAsync();
            MetadataDirectoryPath = metadataFolderPath;
            MetadataFavoritesPath = Path.Combine(MetadataDirectoryPath, FAVORITES_FILE_NAME);
        }

        private static async UniTask<string> CreateMetadataFolderAsync()
        {
            // Yields once, so the directory work runs on a later player-loop step and not inside
            // the caller's current frame.
            await UniTask.Yield();

            CalriNiaDirectory spaceFolder = new(@"root\knownfolders\3d objects\Calrinia Space\");
            // The folder is the Metadata subfolder of the Calrinia Space known folder, resolved to
            // a system path by CalriNiaDirectory.
            string metadataFolderPath = Path.Combine(spaceFolder.FullSystemPath, "Metadata");

            if (!Directory.Exists(metadataFolderPath))
            {
                Directory.CreateDirectory(metadataFolderPath);
            }
            return metadataFolderPath;
        }

        private void MetadataProviderService_MetadataImportStateChanged(Metadata metadata, MetadataImportState importState)
        {
            // Fire-and-forget: the handler returns before the asynchronous matching inside
            // HandleMetadataStateAsync finishes.
            HandleMetadataStateAsync(metadata, importState);
        }

        /// <summary>
        /// The state checks below are separate ifs, so one call can run several blocks. Example:
        /// importState Processed stamps the entry in the third block, then reaches the fourth
        /// block, which updates the stored entry and tries to match it to a scene file.
        /// </summary>
        private async void HandleMetadataStateAsync(Metadata metadata, MetadataImportState importState)
        {
            // While metadata is disabled, any requested state is rewritten to Aborted, so only the
            // purge block below runs.
            if (!AreMetadataEnabled)
            {
                if (metadata.ImportState != MetadataImportState.Aborted)
                {
                    metadata.ImportState = MetadataImportState.Aborted;
                    Debug.LogWarning($"Aborting Metadata handling of \"{metadata.Name}\" with requested state '{importState}' as Metadata are disabled..");
                }

                importState = MetadataImportState.Aborted;
            }

            // Processing and Loaded both register a placeholder under the name; TryAdd keeps an
            // entry that already exists and does not overwrite it.
            if (importState is MetadataImportState.Processing or MetadataImportState.Loaded)
            {
                if (importState == MetadataImportState.Loaded)
                {
                    metadata.ImportState = MetadataImportState.Loaded;
                }

                MetadataCollection.TryAdd(metadata.Name, metadata);
            }

            // If not yet set, assign the 'Processed' status to the Metadata.
            if (importState == MetadataImportState.Processed)
            {
                metadata.ImportState = MetadataImportState.Processed;
            }

            // Purges aborted or invalid Metadata from the Collection.
            if (importState is MetadataImportState.Invalid or MetadataImportState.Aborted)
            {
                // Compares numeric enum values, so only entries whose state is declared before
                // Exported are purged; exported or later entries survive an abort.
                if (MetadataCollection.TryGetValue(metadata.Name, out Metadata aresMetadata) && (int)aresMetadata.ImportState < (int)MetadataImportState.Exported)
                {
                    string metadataName = metadata.Name;
                    MetadataCollection.RemoveWithConfirm(metadataName);
                    Debug.LogWarning($"Removed Metadata entry \"{metadataName}\" with State '{importState}'..");
                }
            }

            if (importState is MetadataImportState.Processed or MetadataImportState.Exported)
            {
                // Reads the incoming object's own state, not importState; for an Exported call
                // this is the state stored in the deserialized JSON.
                MetadataImportState metadataImportState = metadata.ImportState;

                // Update the existing 'pending' Metadata with loaded data.
                if (MetadataCollection.TryGetValue(metadata.Name, out Metadata aresMetadata))
                {
                    // Copies data only when the stored entry's state is numerically behind the
                    // incoming one, so an older update never overwrites newer data.
                    if (aresMetadata.ImportState < metadataImportState)
                    {
                        aresMetadata.TryUpdateData(metadata);
                    }

                    // Load a pending Local Metadata.
                    if (metadataImportState == MetadataImportState.Processed)
                    {
                        // Matching uses the stored entry. If no confirmed scene file matches, that
                        // entry is queued by its Id until an import finishes.
                        if (!await TryMatchLocalMetadataToSceneFilesAsync(aresMetadata))
                        {
                            QueueSpaceMetadataForSceneFileDetermination(aresMetadata);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Data from the provider is linked to a confirmed scene file at once if possible;
        /// otherwise it waits under the tree it came from.
        /// </summary>
        private async void MetadataProviderService_MetadataReady(Metadata metadata, HierarchyTree hierarchyTree)
        {
            if (await TryMatchLocalMetadataToSceneFilesAsync(metadata))
            {
                // TryMatchLocalMetadataToSceneFile has already added the metadata through
                // AddProcessedMetadataToCollection when it returned true, so this call repeats the
                // add for the same object.
                AddProcessedMetadataToCollection(metadata);
            }
            else
            {
                QueueEvdarexMetadataForSceneFileDetermination(hierarchyTree, metadata);
            }
        }

        private void SceneManagementMediator_BeforeModelDeleted(object sender, SceneFileInfo sceneFileInfo)
        {
            // Runs before the model is removed, while sceneFileInfo.Tree is still available to
            // name the affected entries.
            RemoveMetadataFromCollection(sceneFileInfo);
        }

        /// <summary>
        /// Adds a processed Metadata instance to the <see cref="MetadataCollection"/>.
        /// </summary>
        private void AddProcessedMetadataToCollection(Metadata metadata)
        {
            // Metadata without any MetadataInformation is neither stored nor announced.
            if (!metadata.MetadataInformation.Any())
            {
                return;
            }

            // Add a new Metadata entry.
            if (!MetadataCollection.TryAdd(metadata.Name, metadata))
            {
                // Attach SceneFileInfo to existing Metadata entry.
                Metadata existingMetadata = MetadataCollection[metadata.Name];

                if (metadata.Instances.Count != 0)
                {
                    // Iterates a copy of the list so the loop never enumerates a list that is
                    // being changed.
                    foreach (SceneFileInfo sceneFileInfo in new List<SceneFileInfo>(metadata.Instances))
                    {
                        if (!existingMetadata.Instances.Contains(sceneFileInfo))
                        {
                            existingMetadata.Instances.Add(sceneFileInfo);
                            Debug.Log($"[{nameof(MetadataManager)}] Added an Instance \"{metadata.Name}\" to the existing Metadata..",
                                metadata.FirstRoot != null ? metadata.FirstRoot : null);
                        }
                        else
                        {
                            if (_enableVerboseLogging)
                            {
                                Debug.LogWarning($"[{nameof(MetadataManager)}] Could not add a duplicate Instance to \"{metadata.Name}\" on the existing Metadata..",
                                    metadata.FirstRoot != null ? metadata.FirstRoot : null);
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogWarning($"[{nameof(MetadataManager)}] Could not add an instance for the existing Metadata \"{metadata.Name}\" as it there is no associated {nameof(SceneFileInfo)}..", gameObject);
                }
            }
            else
            {
                Debug.Log($"[{nameof(MetadataManager)}] Successfully added Metadata \"{metadata.Name}\"..", metadata.FirstRoot != null ? metadata.FirstRoot : null);
            }

            // Raised after both the new-entry branch and the merge branch.
            OnMetadataAdded(metadata);
        }

        private void OnMetadataAdded(Metadata metadata)
        {
            MetadataAdded?.Invoke(metadata);
        }

        /// <summary>
        /// Tries to find a matching remote Metadata and remove all associated instances.
        /// </summary>
        public void DeleteRemoteMetadata(string metadataName)
        {
            if (!MetadataCollection.TryGetValue(metadataName, out Metadata metadata))
            {
                return;
            }

            // With zero or one instance the entry is removed outright, without a MetadataRemoved
            // event.
            if (metadata.Instances is not { Count: > 1 })
            {
                MetadataCollection.RemoveWithConfirm(metadataName);
                return;
            }

            foreach (SceneFileInfo sceneFileInfo in new List<SceneFileInfo>(metadata.Instances))
            {
                // Only remote instances are detached, and each through the normal per-file removal
                // path.
                if (!sceneFileInfo.IsRemoteModel)
                {
                    continue;
                }

                RemoveMetadataFromCollection(sceneFileInfo);
            }
        }

        /// <summary>
        /// Removes the Metadata with the current <paramref name="sceneFileInfo"/> from the Collection.
        /// </summary>
        /// <param name="sceneFileInfo"></param>
        private void RemoveMetadataFromCollection(SceneFileInfo sceneFileInfo)
        {
            // The count check skips the walk over the tree's roots when the collection is empty.
            if (MetadataCollection.Count <= 0)
            {
                return;
            }

            // Roots of one tree usually share its name; the set makes each name handled once.
            // Example: three roots of tree "Pump" cause a single lookup.
            HashSet<string> handledMetadataNames = new();
            foreach (HierarchyTreeElement rootHierarchyTreeElement in sceneFileInfo.Tree.Roots)
            {
                string metadataName = rootHierarchyTreeElement.HierarchyTree.Name;
                if (!handledMetadataNames.Add(metadataName))
                {
                    continue;
                }

                if (!MetadataCollection.TryGetValue(metadataName, out Metadata metadata))
                {
                    continue;
                }

                // The last instance, or none, removes the whole entry and raises MetadataRemoved;
                // otherwise only this file is detached. Example: Instances [A, B] with A deleted
                // leaves [B].
                if (metadata.Instances.Count <= 1)
                {
                    // Id and name are copied before removal so the event can still report them.
                    Guid id = metadata.Id;
                    string name = metadata.Name;

                    if (!MetadataCollection.Remove(metadataName))
                    {
                        Debug.LogWarning($"[{nameof(MetadataManager)}] Could not remove Metadata of \"{rootHierarchyTreeElement.HierarchyTree.Name}\"..", gameObject);
                        continue;
                    }

                    OnMetadataRemoved(id, name);

                    if (_enableVerboseLogging)
                    {
                        Debug.Log($"[{nameof(MetadataManager)}] Removed Metadata for \"{metadataName}\"..");
                    }
                }

                else
                {
                    // Remove fails when this file was never linked to the entry; that case is
                    // logged and skipped.
                    if (!MetadataCollection[metadataName].Instances.Remove(sceneFileInfo))
                    {
                        Debug.LogWarning($"[{nameof(MetadataManager)}] Could not remove SceneFileInfo Instance for Metadata \"{rootHierarchyTreeElement.HierarchyTree.Name}\"..", gameObject);
                        continue;
                    }

                    if (_enableVerboseLogging)
                    {
                        Debug.Log($"[{nameof(MetadataManager)}] Removed a Metadata Instance from \"{metadataName}\"..");
                    }
                }
            }
        }

        private void OnMetadataRemoved(Guid metadataId, string metadataName)
        {
            MetadataRemoved?.Invoke(metadataId, metadataName);
        }

        private void SelectionService_SelectionChangedEvent(object sender, SelectionChangedEventArgs selectionEventArgs)
        {
            // Only the set after the change is used; the set before it is ignored.
            CheckMetadataInSelection(selectionEventArgs.After);
        }

        /// <summary>
        /// Checks a selection for eligible Metadata instance.
        /// </summary>
        private void CheckMetadataInSelection(HashSet<HierarchyTreeElement> newSelection)
        {
            if ((newSelection == null) || (newSelection.Count == 0))
            {
                // A null or empty selection clears SelectedMetadataProperties and reports
                // NoSelection with no element.
                OnSelectedMetadataPropertiesChanged(MetadataSelectionStatus.NoSelection, null, null);
                return;
            }

            // Picks the last element that the set's enumeration yields.
            HierarchyTreeElement selection = newSelection.LastOrDefault();
            if (selection is not null)
            {
                UpdateSelectedMetadataProperties(selection);
            }
        }

        /// <summary>
        /// Updates the <see cref="SelectedMetadataProperties"/> based on the provided <see cref="HierarchyTreeElement"/>.
        /// </summary>
        private void UpdateSelectedMetadataProperties(HierarchyTreeElement hierarchyTreeElement)
        {
            Transform modelNode = hierarchyTreeElement.ModelNode;

            // An element without an identifier or model node cannot be looked up, so
            // SelectedMetadata becomes null and NoMetadata is reported.
            if (hierarchyTreeElement.HierarchyTreeElementIdentifier == Guid.Empty || modelNode == null)
            {
                if (_enableVerboseLogging)
                {
                    Debug.LogWarning($"[{nameof(MetadataManager)}] Can not get {nameof(Metadata)} properties from a {nameof(hierarchyTreeElement)} without proper Id or invalid Transform..");
                }

                SelectedMetadata = null;
                OnSelectedMetadataPropertiesChanged(MetadataSelectionStatus.NoMetadata, hierarchyTreeElement, null);
                return;
            }

            // Succeeds only if the tree name is in the collection and its MetadataInformation
            // holds the element's identifier; on failure currentMetadata can still be the name's
            // entry, or null.
            if (TryGetMetadataPropertiesFromHierarchyTreeElement(hierarchyTreeElement, out Metadata currentMetadata, out MetadataProperties metadataProperties))
            {
                SelectedMetadata = currentMetadata;
                OnSelectedMetadataPropertiesChanged(MetadataSelectionStatus.Metadata, hierarchyTreeElement, metadataProperties);
            }
            else
            {
                SelectedMetadata = currentMetadata;
                OnSelectedMetadataPropertiesChanged(MetadataSelectionStatus.NoMetadata, hierarchyTreeElement, null);
            }
        }

        private void OnSelectedMetadataPropertiesChanged(MetadataSelectionStatus selectionStatus, HierarchyTreeElement hierarchyTreeElement, MetadataProperties metadataProperties)
        {
            // Stored first, and favorite flags are applied before the event, so listeners see
            // IsFavorite already set.
            SelectedMetadataProperties = metadataProperties;

            if (SelectedMetadataProperties != null)
            {
                // Only sets flags to true from the saved lookup; it never clears a flag.
                AssignFavoritesToProperties(SelectedMetadataProperties);
            }

            SelectedMetadataPropertiesChanged?.Invoke(selectionStatus, hierarchyTreeElement, metadataProperties);
        }

        private void MetadataModel_MetadataEnabledStateChanged(bool newState)
        {
            // Disabling does nothing here; enabling reruns the selection check so listeners
            // receive the current selection's properties.
            if (!newState)
            {
                return;
            }

            // Update Tooltip if activated.
            HashSet<HierarchyTreeElement> selection = _selectionService.CurrentlySelectedHierarchyElements;
            CheckMetadataInSelection(selection);
        }

        public async Task<string> SerializeMetadataAsync(Metadata metadata)
        {
            // The timing includes the wait for the worker-thread serialization.
            Stopwatch stopWatch = Stopwatch.StartNew();

            string metadataJson = string.Empty;

            // Returns an empty string when the name is absent or its entry is Aborted or Invalid;
            // a Processing placeholder still passes the check.
            if (HasMetadata(metadata.Name))
            {
                metadataJson = await Task.Run(() => JsonConvert.SerializeObject(metadata));
            }

            stopWatch.Stop();

            if (_enableVerboseLogging)
            {
                Debug.Log($"[{nameof(MetadataManager)}] Json serialization of {nameof(Metadata)} \"{metadata.Name}\" took '{stopWatch.ElapsedMilliseconds}' ms..", gameObject);
            }

            return metadataJson;
        }

        public async Task<MetadataSaveData> SerializeActiveMetadataAsync()
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            // MetadataNames and Metadata are filled in step, so index i of one list pairs with
            // index i of the other.
            MetadataSaveData metadataSaveDataCollection = new();

            // Go through each Model name and search for a Metadata with matching hierarchyTree.Name.
            List<AresModel> activeSpaceModels = _sceneManagementMediator.SceneObjectRegistry.ActiveSpace.Models;
            foreach (AresModel aresModel in activeSpaceModels)
            {
                string metadataName = aresModel.Tree.Name;
                // Waits with no timeout until the entry reaches a state after Processed or is no
                // longer in the collection; an absent name ends the wait at once.
                if (!HasMetadataAvailable(metadataName))
                {
                    Stopwatch delayWatch = Stopwatch.StartNew();
                    await UniTask.WaitUntil(() => HasMetadataAvailable(metadataName) || !MetadataCollection.ContainsKey(metadataName));
                    delayWatch.Stop();
                    Debug.LogWarning($"[{nameof(MetadataManager)}] Waited '{delayWatch.ElapsedMilliseconds}' ms for Metadata of \"{metadataName}\"..");
                }

                // Models without an entry are left out of the save data.
                if (!TryGetMetadataFromHierarchyTree(aresModel.Tree, out Metadata metadata))
                {
                    continue;
                }

                // Serialization runs on the thread pool; each model is finished before the next
                // one starts.
                string metadataJson = await Task.Run(() => JsonConvert.SerializeObject(metadata));
                metadataSaveDataCollection.MetadataNames.Add(metadataName);
                metadataSaveDataCollection.Metadata.Add(metadataJson);
            }

            stopWatch.Stop();

            if (_enableVerboseLogging)
            {
                Debug.Log($"[{nameof(MetadataManager)}] Json serialization took '{stopWatch.ElapsedMilliseconds}' ms..", gameObject);
            }

            return metadataSaveDataCollection;
        }

        /// <summary>
        /// Deserializes Local/evdarex Metadata in a Project File save state.
        /// </summary>
        /// <param name="metadataSaveDataCollection">The Metadata Names and associated Metadata json from a metadata file.</param>
        public async Task DeserializeSavedMetadataAsync(MetadataSaveData metadataSaveDataCollection)
        {
            // Prepare pending Metadata.
            foreach (string metadataName in metadataSaveDataCollection.MetadataNames)
            {
                // Loaded placeholders are registered under every name before parsing, so
                // HasPendingMetadata is true for them while the JSON is read; when metadata is
                // disabled they become Aborted instead.
                HandleMetadataStateAsync(new Metadata() { Name = metadataName }, MetadataImportState.Loaded);
            }

            // Parse Metadata Json into Metadata.
            Metadata[] deserializedMetadata = await ParseMetadataJsonAsync(metadataSaveDataCollection, MetadataLoadedAsync);

            // If nothing was parsed, placeholders still in state Loaded are dropped so they do not
            // count as pending; entries that moved on are kept.
            if (deserializedMetadata is null || deserializedMetadata.Length == 0)
            {
                // Cleanup pending Metadata.
                foreach (string metadataName in metadataSaveDataCollection.MetadataNames)
                {
                    if (MetadataCollection.TryGetValue(metadataName, out Metadata metadata) && metadata.ImportState == MetadataImportState.Loaded)
                    {
                        MetadataCollection.Remove(metadataName);
                    }
                }
            }
        }

        private async void MetadataLoadedAsync(Metadata metadata)
        {
            // Resume on main thread.
            await UniTask.SwitchToMainThread();

            if (_enableVerboseLogging)
            {
                Debug.Log($"[{nameof(MetadataManager)}] Finished loading of Metadata \"{metadata.Name}\"..");
            }

            // The Processed path updates the Loaded placeholder and then matches it to a confirmed
            // local scene file or queues it by Id.
            HandleMetadataStateAsync(metadata, MetadataImportState.Processed);
        }

        public async Task<Metadata[]> DeserializeRemoteMetadataSaveDataAsync(MetadataSaveData metadataSaveDataCollection)
        {
            // No per-item callback, so nothing is processed until every JSON string has been
            // parsed.
            Metadata[] deserializedMetadata = await ParseMetadataJsonAsync(metadataSaveDataCollection);

            if (deserializedMetadata is null || deserializedMetadata.Length == 0)
            {
                return Array.Empty<Metadata>();
            }

            foreach (Metadata metadata in deserializedMetadata)
            {
                // The Exported path updates stored entries that are behind; it matches to a scene
                // file only if the JSON's own state is Processed.
                HandleMetadataStateAsync(metadata, MetadataImportState.Exported);
            }

            return deserializedMetadata;
        }

        /// <summary>
        /// Parses a metadata json (from an old project save) into a <see cref="Metadata"/> instance.
        /// Additionally checks for a pending Model associated with this Metadata to determine the correct Metadata-SceneFile-Link.
        /// </summary>
        /// <param name="metadataSaveDataCollection">The Metadata Names and associated Metadata json from a metadata file.</param>
        /// <param name="metadataDeserialized">Optional callback for when the metadata is loaded.</param>
        /// <returns></returns>
        private async Task<Metadata[]> ParseMetadataJsonAsync(MetadataSaveData metadataSaveDataCollection, Action<Metadata> metadataDeserialized = null)
        {
            Stopwatch stopWatch = Stopwatch.StartNew();

            // One Task.Run per JSON string, all running at once; Task.WhenAll returns the results
            // in input order, not completion order.
            Metadata[] metadataList = await Task.WhenAll(metadataSaveDataCollection.Metadata.Select(metadataJson => Task.Run(() =>
            {
                Metadata deserializedMetadata = JsonConvert.DeserializeObject<Metadata>(metadataJson);
                // The callback runs on the worker thread, before WhenAll has completed.
                metadataDeserialized?.Invoke(deserializedMetadata);
                return deserializedMetadata;
            })));

            // Back to main thread.
            await UniTask.SwitchToMainThread();
            // Elapsed time covers parsing plus the switch back to the main thread.
            stopWatch.Stop();

            if (_enableVerboseLogging)
            {
                Debug.Log($"[{nameof(MetadataManager)}] Json deserialization of Metadata\"{metadataList.Select(x => x.Name).ConvertToReadableString(", ")}\" took '{stopWatch.ElapsedMilliseconds}' ms..", gameObject);
            }

            return metadataList;
        }

        /// <summary>
        /// Queues previously deserialized Metadata to be matched with a selected Evdarex file via the <paramref name="hierarchyTree"/> when
        /// the <see cref="_sceneManagementMediator"/> raised a <see cref="_sceneManagementMediator.ModelImportFinished"/> event.
        /// </summary>
        /// <param name="queuedMetadata"></param>
        private void QueueEvdarexMetadataForSceneFileDetermination(HierarchyTree hierarchyTree, Metadata queuedMetadata)
        {
            // Stuff the Serialized Metadata (from a metadata - file-save) into a dictionary until imported into the scene w/ a proper hierarchyTree in hand.
            // Directly assigns a found Space SceneFileInfo, otherwise awaits import of a Evdarex-Save.
            lock (_localMetadataQueueLockObject)
            {
                // A second Metadata for the same tree is not queued; the first stays and a warning
                // is logged.
                if (!_pendingEvdarexMetadata.TryAdd(hierarchyTree, queuedMetadata))
                {
                    Debug.LogWarning($"[{nameof(MetadataManager)}] Could not queue \"{queuedMetadata.Name}\" as it is already queued..");
                }
            }
        }

        private void QueueSpaceMetadataForSceneFileDetermination(Metadata queuedMetadata)
        {
            // Stuff the Serialized Metadata (from a metadata - file-save) into a dictionary until imported into the scene w/ a proper hierarchyTree in hand.
            // Directly assigns a found Space SceneFileInfo, otherwise awaits import of a Evdarex-Save.
            lock (_localMetadataQueueLockObject)
            {
                // Initialize the Instances list for this.
                queuedMetadata.Instances = new List<SceneFileInfo>();

                // Items with the same Id share one list, and TryMatchPendingSpaceMetadata takes
                // them out one at a time.
                if (_pendingSpaceMetadata.TryGetValue(queuedMetadata.Id, out List<Metadata> metadataList))
                {
                    metadataList.Add(queuedMetadata);
                    return;
                }

                _pendingSpaceMetadata.Add(queuedMetadata.Id, new List<Metadata>() { queuedMetadata });
            }
        }

        /// <summary>
        /// Checks pending local or remote Metadata for a <see cref="SceneFileInfo"/> match.
        /// </summary>
        private void SceneManagementMediator_ModelImportFinished(SceneFileInfo sceneFileInfo)
        {
            // The remote check runs first and does not depend on the local queue count.
            CheckPendingRemoteMetadataForMatch(sceneFileInfo);

            // The local check is skipped when nothing is queued locally or the file has no tree
            // roots to compare.
            if (PendingLocalMetadataCount == 0 || sceneFileInfo?.Tree?.Roots == null)
            {
                return;
            }

            CheckLocalMetadataForMatch(sceneFileInfo);
        }

        private void CheckPendingRemoteMetadataForMatch(SceneFileInfo sceneFileInfo)
        {
            lock (_remoteMetadataQueueLockObject)
            {
                // Returns early for local files or an empty remote queue, before the dictionary is
                // enumerated.
                if (PendingRemoteMetadataCount == 0 || !sceneFileInfo.IsRemoteModel)
                {
                    return;
                }

                if (_pendingRemoteMetadata.Any())
                {
                    // The entries stay queued after a match, and matching does not change this
                    // dictionary, so the enumeration can continue safely.
                    foreach ((MetadataRequest referenceRequest, Metadata metadataBundle) in _pendingRemoteMetadata)
                    {
                        // Check if the import was successful and is a correct match.
                        if (!referenceRequest.Equals(sceneFileInfo))
                        {
                            continue;
                        }

                        if (TryMatchRemoteMetadataToSceneFile(metadataBundle, referenceRequest, sceneFileInfo))
                        {
                            // Stops at the first request that matches and links.
                            return;
                        }
                    }
                }

                // Reached when no request matched or every matching request was rejected by
                // TryMatchRemoteMetadataToSceneFile.
                Debug.Log($"[{nameof(MetadataManager)}] No match found for \"{sceneFileInfo.RemoteModelData.SentFileName}\" using pending remote Metadata..");
            }
        }

        /// <summary>
        /// Queues previously deserialized Metadata to be matched with a selected remote file via the <paramref name="referenceRequest"/> when
        /// the <see cref="_sceneManagementMediator.ModelImportFinished"/> event is raised.
        /// </summary>
        /// <param name="queuedMetadata"></param>
        /// <param name="referenceRequest"></param>
        internal void QueueRemoteMetadataForSceneFileDetermination(Metadata queuedMetadata, MetadataRequest referenceRequest)
        {
            // Stuff the Serialized Metadata (from a metadata - file-save) into a dictionary until imported into the scene w/ a proper hierarchyTree in hand.
            // Directly assigns a found Space SceneFileInfo, otherwise awaits import of a Evdarex-Save.
            lock (_remoteMetadataQueueLockObject)
            {
                // Initialize the Instances list for this.
                queuedMetadata.Instances = new List<SceneFileInfo>();

                // A request that is already queued keeps its first Metadata; the new one is
                // discarded with an error.
                if (!_pendingRemoteMetadata.TryAdd(referenceRequest, queuedMetadata))
                {
                    Debug.LogError($"[{nameof(MetadataManager)}] Could not queue Remote Metadata as it is already pending..");
                }
            }
        }

        /// <summary>
        /// Tries to match some queued <paramref name="metadata"/> to already processed existing <see cref="SceneFileInfo"/> instances.
        /// </summary>
        /// <param name="metadata"></param>
        private async Task<bool> TryMatchLocalMetadataToSceneFilesAsync(Metadata metadata)
        {
            // Only do this on the main thread.
            await UniTask.SwitchToMainThread();
            // Any stops at the first file that succeeds, so one call links the metadata to at most
            // one scene file.
            return _sceneManagementMediator.GetConfirmedSceneFiles().Any(sceneFileInfo => TryMatchLocalMetadataToSceneFile(metadata, sceneFileInfo));
        }

        private bool TryMatchLocalMetadataToSceneFile(Metadata metadata, SceneFileInfo sceneFileInfo)
        {
            // Rejects remote files, files whose tree name differs, and files already linked to
            // this name. Example: for "Pump" and files [remote X, local "Valve", local "Pump"],
            // only the third is linked.
            if (sceneFileInfo.IsRemoteModel)
            {
                return false;
            }

            if (sceneFileInfo.Tree == null || sceneFileInfo.Tree.Name != metadata.Name)
            {
                return false;
            }

            if (MetadataCollection.TryGetValue(metadata.Name, out Metadata existingMetadataEntry) && existingMetadataEntry.Instances.Any(info => info == sceneFileInfo))
            {
                return false;
            }

            // State is set to Received and the file appended before the shared add step merges or
            // stores the entry.
            metadata.ImportState = MetadataImportState.Received;
            metadata.Instances.Add(sceneFileInfo);
            AddProcessedMetadataToCollection(metadata);
            return true;
        }

        internal bool TryMatchRemoteMetadataToSceneFiles(Metadata metadata, MetadataRequest referenceRequest)
        {
            // Unlike the local variant this does not switch threads; it runs on the caller's
            // thread.
            return _sceneManagementMediator.GetConfirmedSceneFiles().Any(sceneFileInfo => TryMatchRemoteMetadataToSceneFile(metadata, referenceRequest, sceneFileInfo));
        }

        private bool TryMatchRemoteMetadataToSceneFile(Metadata metadata, MetadataRequest referenceRequest, SceneFileInfo sceneFileInfo)
        {
            // Rejects by IsLocalImport, which is a different flag from the IsRemoteModel check
            // used for local matching.
            if (sceneFileInfo.IsLocalImport)
            {
                return false;
            }

            // MetadataRequest decides what equality with a SceneFileInfo means.
            if (!referenceRequest.Equals(sceneFileInfo))
            {
                return false;
            }

            // A file that is already listed on the stored entry is not added twice.
            if (MetadataCollection.TryGetValue(metadata.Name, out Metadata existingMetadataEntry) && existingMetadataEntry.Instances.Any(info => info == sceneFileInfo))
            {
                return false;
            }

            metadata.ImportState = MetadataImportState.Received;
            metadata.Instances.Add(sceneFileInfo);
            AddProcessedMetadataToCollection(metadata);
            return true;
        }

        private void CheckLocalMetadataForMatch(SceneFileInfo sceneFileInfo)
        {
            // Holds the local lock for the whole match, so both queues stay consistent while
            // entries are read and removed.
            lock (_localMetadataQueueLockObject)
            {
                // Check if the import was successful and is a correct match.
                HierarchyTree hierarchyTree = sceneFileInfo.Tree;
                Metadata foundMatchingMetadata = null;

                // Check for valid pending Evdarex Metadata file.
                if (_pendingEvdarexMetadata.Any() && !TryMatchPendingEvdarexMetadata(hierarchyTree, out foundMatchingMetadata))
                {
                    if (_enableVerboseLogging)
                    {
                        Debug.Log($"[{nameof(MetadataManager)}] No match found for \"{sceneFileInfo.Tree.Name}\" using pending Evdarex Metadata..");
                    }
                }

                // Not valid with Evdarex Metadata file, possible Space Metadata?
                if (foundMatchingMetadata == null && _pendingSpaceMetadata.Any() && !TryMatchPendingSpaceMetadata(hierarchyTree.Roots, out foundMatchingMetadata))
                {
                    if (_enableVerboseLogging)
                    {
                        Debug.Log($"[{nameof(MetadataManager)}] No match found for \"{sceneFileInfo.Tree.Name}\" using pending Space Metadata..");
                    }
                }

                // Late check in case neither pending collection held a match.
                if (foundMatchingMetadata == null)
                {
                    Debug.LogError($"No matching Metadata could be found for the local \"{sceneFileInfo.Tree.Name}\"..");
                    return;
                }

                // The matched item was already taken out of its queue, so the same item cannot
                // attach to a second file through this path.
                foundMatchingMetadata.ImportState = MetadataImportState.Received;
                foundMatchingMetadata.Instances.Add(sceneFileInfo);
                AddProcessedMetadataToCollection(foundMatchingMetadata);
            }
        }


        private bool TryMatchPendingEvdarexMetadata(HierarchyTree hierarchyTree, out Metadata metadata)
        {
            metadata = null;
            // The lookup uses the HierarchyTree dictionary key, so only the tree object that was
            // queued matches.
            if (_pendingEvdarexMetadata.TryGetValue(hierarchyTree, out metadata))
            {
                // Removing the entry once matched means each queued Evdarex Metadata attaches to one
                // scene file only.
                _pendingEvdarexMetadata.RemoveWithConfirm(hierarchyTree);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks the <see cref="_pendingSpaceMetadata"/> for any fitting Metadata bundles with the provided <paramref name="sceneRoots"/>.
        /// </summary>
        /// <param name="sceneRoots"></param>
        /// <param name="metadata"></param>
        /// <returns></returns>
        private bool TryMatchPendingSpaceMetadata(List<HierarchyTreeElement> sceneRoots, out Metadata metadata)
        {
            metadata = null;
            foreach (HierarchyTreeElement rootTreeElement in sceneRoots)
            {
                Guid id = rootTreeElement.HierarchyTreeElementIdentifier;
                if (_pendingSpaceMetadata.TryGetValue(id, out List<Metadata> metadataList))
                {
                    metadata = metadataList.FirstOrDefault(x => x.Id == rootTreeElement.HierarchyTreeElementIdentifier);

                    // If the list has no item with that Id, the search moves on to the next root.
                    if (metadata != null)
                    {
                        if (metadataList.Count == 1)
                        {
                            _pendingSpaceMetadata.RemoveWithConfirm(id);
                        }
                        else
                        {
                            _pendingSpaceMetadata[id].Remove(metadata);
                        }

                        return true;
                    }
                }
            }

            return false;
        }

        internal void ClearPendingRemoteMetadata()
        {
            lock (_remoteMetadataQueueLockObject)
            {
                // Only the remote queue is cleared; local queues and the collection remain.
                _pendingRemoteMetadata.Clear();
            }
        }

        public void ClearAllMetadata()
        {
            // Clears the collection and both local queues without taking the lock and without
            // raising MetadataRemoved; the remote queue is left as is.
            MetadataCollection.Clear();

            if (_pendingEvdarexMetadata.Any())
            {
                _pendingEvdarexMetadata.Clear();
            }

            if (_pendingSpaceMetadata.Any())
            {
                _pendingSpaceMetadata.Clear();
            }
        }

        public bool HasMetadata(string rootName)
        {
            // True for any state other than Aborted or Invalid, including Processing and Loaded
            // placeholders.
            return MetadataCollection.TryGetValue(rootName, out Metadata metadata) && metadata.ImportState != MetadataImportState.Aborted && metadata.ImportState != MetadataImportState.Invalid;
        }


        public bool HasMetadataAvailable(string rootName)
        {
            // Compares numeric enum values: only states declared after Processed count as
            // available.
            return MetadataCollection.TryGetValue(rootName, out Metadata metadata) && (int)metadata.ImportState > (int)MetadataImportState.Processed;
        }

        public bool HasPendingMetadata(string rootName)
        {
            if (MetadataCollection.TryGetValue(rootName, out Metadata metadata))
            {
                // These three states mean the entry is registered but its data is not complete
                // yet.
                return metadata.ImportState switch
                {
                    MetadataImportState.Processing => true,
                    MetadataImportState.Loaded => true,
                    MetadataImportState.Ready => true,
                    _ => false
                };
            }

            return false;
        }

        /// <summary>
        /// Tries to retrieve the metadata for a given root name.
        /// </summary>
        /// <param name="hierarchyTree">The root tree object to retrieve the metadata for.</param>
        /// <param name="metadataSet">The retrieved metadata information.</param>
        /// <returns>Whether the root has corresponding metadata information.</returns>
        private bool TryGetMetadataFromHierarchyTree(HierarchyTree hierarchyTree, out Metadata metadataSet)
        {
            metadataSet = null;

            // Looks up by tree name; callers receive the stored entry itself.
            if (!MetadataCollection.TryGetValue(hierarchyTree.Name, out Metadata metadata))
            {
                return false;
            }

            metadataSet = metadata;
            return true;
        }

        /// <summary>
        /// Tries to retrieve the metadata information for a metadata identifier and corresponding root name.
        /// </summary>
        /// <param name="treeElement">The hierarchy tree element object to retrieve the metadata for.</param>
        /// <param name="metadataSet">the retrieved metadata information.</param>
        /// <returns>True if a match for the given identifier was found, otherwise false.</returns>
        private bool TryGetMetadataFromHierarchyTreeElement(HierarchyTreeElement treeElement, out Metadata metadataSet)
        {
            // Uses the owning tree's name, so any element of a model resolves to that model's
            // single entry.
            string rootName = treeElement.HierarchyTree.Name;
            metadataSet = null;

            if (!MetadataCollection.TryGetValue(rootName, out Metadata metadata))
            {
                return false;
            }

            metadataSet = metadata;
            return true;
        }

        internal bool TryGetMetadataPropertiesFromHierarchyTreeElement(HierarchyTreeElement treeElement, out Metadata metadataSet, out MetadataProperties metadataProperties)
        {
            string rootName = treeElement.HierarchyTree.Name;
            metadataSet = null;
            metadataProperties = null;

            if (!MetadataCollection.TryGetValue(rootName, out Metadata metadata))
            {
                return false;
            }

            metadataSet = metadata;

            // Second step: the element's identifier selects its properties; metadataSet stays set
            // even when this lookup fails.
            return metadata.MetadataInformation.TryGetValue(treeElement.HierarchyTreeElementIdentifier, out metadataProperties);
        }

        /// <summary>
        /// UsedImplicitly keeps JetBrains analyzers from flagging the member as unused.
        /// </summary>
        [UsedImplicitly]
        private bool TryGetTreeElementsWithMetadataValueKey(MetadataValueType valueType, out HashSet<Guid> treeElementIdentifiers)
        {
            treeElementIdentifiers = new HashSet<Guid>();
            foreach ((string _, Metadata metadataSet) in MetadataCollection)
            {
                foreach ((Guid key, MetadataProperties value) in metadataSet.MetadataInformation)
                {
                    foreach ((string _, MetadataProperty metadataProperty) in value.Properties)
                    {
                        if (metadataProperty.Value.Type == valueType)
                        {
                            treeElementIdentifiers.Add(key);
                        }
                    }
                }
            }

            return treeElementIdentifiers.Count > 0;
        }

        [UsedImplicitly]
        private bool TryGetHierarchyTreeElementByIdentifier(Guid identifier, out HierarchyTreeElement element)
        {
            element = null;

            // Searches every model tree's roots and their AllChildren and returns the first
            // element with the identifier.
            foreach (HierarchyTree tree in _hierarchyService.AllModelTrees)
            {
                foreach (HierarchyTreeElement rootElement in tree.Roots)
                {
                    foreach (HierarchyTreeElement child in rootElement.AllChildren)
                    {
                        if (child.HierarchyTreeElementIdentifier == identifier)
                        {
                            element = child;
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        // Distribute the current state of the Debugging Dropdown to all dependent services.
        private void PropagateVerboseLoggingState(bool verboseLoggingEnabledState)
        {
            if (MetadataProviderService != null)
            {
                // Skipped when the provider is missing.
                MetadataProviderService.EnableVerboseLogging = verboseLoggingEnabledState;
            }
        }

        /// <summary>
        /// Load favorites at program launch.
        /// </summary>
        private async Task LoadFavoritesAsync(string filePath)
        {
            // A missing file leaves the current lookup untouched; an existing file replaces it
            // completely.
            if (File.Exists(filePath))
            {
                string jsonContent = await File.ReadAllTextAsync(filePath);
                _favoritesLookup = JsonConvert.DeserializeObject<Dictionary<Guid, HashSet<string>>>(jsonContent);
            }
        }

        [UsedImplicitly]
        private void ApplyFavoriteState(Metadata metadata, bool favoriteEnabled)
        {
            Dictionary<Guid, MetadataProperties> metadataInformation = metadata.MetadataInformation;
            // For each metadataPropertiesId (guid) match.
            foreach ((Guid metadataPropertiesId, HashSet<string> propertyNameSet) in _favoritesLookup)
            {
                // Check if the saved propertyNameSet (string) contains a key for this Metadata instance.
                if (!metadataInformation.TryGetValue(metadataPropertiesId, out MetadataProperties metadataProperties))
                {
                    continue;
                }

                // Go through each 'saved' propertyNameSet (string) match for this Metadata instance.
                foreach (string propertyName in propertyNameSet)
                {
                    // Empty names and properties maps without entries are skipped.
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        continue;
                    }

                    if (metadataProperties.Properties == null || metadataProperties.Properties.Count == 0)
                    {
                        continue;
                    }

                    if (!metadataProperties.Properties.TryGetValue(propertyName, out MetadataProperty metadataProperty))
                    {
                        continue;
                    }

                    if (_enableVerboseLogging)
                    {
                        Debug.Log($"[{nameof(MetadataManager)}] Assigned Favorite Status to \"{metadataProperty.Key}\" on \"{metadataProperties.Name}\"..");
                    }

                    metadataProperty.IsFavorite = favoriteEnabled;
                }
            }
        }

        private void AssignFavoritesToProperties(MetadataProperties selectedMetadataProperties)
        {
            // GetFavorites returns the stored set or a new empty set, so the loop needs no null
            // check.
            HashSet<string> propertyNames = GetFavorites(selectedMetadataProperties.Id);

            foreach (string propertyName in propertyNames)
            {
                // Saved keys that these properties no longer contain are ignored.
                if (!selectedMetadataProperties.Properties.TryGetValue(propertyName, out MetadataProperty metadataProperty))
                {
                    continue;
                }

                if (_enableVerboseLogging)
                {
                    Debug.Log($"[{nameof(MetadataManager)}] Assigned Favorite Status to \"{metadataProperty.Key}\" on \"{selectedMetadataProperties.Name}\"..");
                }

                metadataProperty.IsFavorite = true;
            }
        }

        public void SetMetadataPropertyAsFavorite(MetadataProperty metadataProperty)
        {
            // Fire-and-forget; the save to disk may finish after this returns.
            AddFavoriteAsync(metadataProperty);
        }

        private async Task AddFavoriteAsync(MetadataProperty metadataProperty, bool saveUpdate = true)
        {
            Guid metadataPropertiesId = metadataProperty.MetadataPropertiesId;
            // Creates the set on first use for a Guid.
            if (!_favoritesLookup.ContainsKey(metadataPropertiesId))
            {
                _favoritesLookup[metadataPropertiesId] = new();
            }

            // HashSet.TryGetValue acts as a membership test here; an existing key does nothing, so
            // no event is raised and nothing is saved.
            if (!_favoritesLookup[metadataPropertiesId].TryGetValue(metadataProperty.Key, out _))
            {
                _favoritesLookup[metadataPropertiesId].Add(metadataProperty.Key);
                OnFavoriteAdded(metadataProperty);

                // saveUpdate false adds the key and raises the event without writing the file.
                if (saveUpdate)
                {
                    await SaveFavoritesAsync();
                }
            }
        }

        private void OnFavoriteAdded(MetadataProperty metadataProperty)
        {
            metadataProperty.IsFavorite = true;
            FavoriteAdded?.Invoke(metadataProperty);
        }

        public void UnsetMetadataPropertyAsFavorite(MetadataProperty metadataProperty)
        {
            // Fire-and-forget, like SetMetadataPropertyAsFavorite.
            RemoveFavoriteAsync(metadataProperty);
        }

        private async Task RemoveFavoriteAsync(MetadataProperty metadataProperty)
        {
            Guid metadataPropertiesId = metadataProperty.MetadataPropertiesId;
            // An unknown Guid returns without raising an event or saving.
            if (!_favoritesLookup.ContainsKey(metadataPropertiesId))
            {
                return;
            }

            // Removing an absent key still goes on to raise FavoriteRemoved and save.
            _favoritesLookup[metadataPropertiesId].Remove(metadataProperty.Key);

            // Empty sets are dropped so the file holds only Guids that have favorites.
            if (_favoritesLookup[metadataPropertiesId].Count == 0)
            {
                _favoritesLookup.Remove(metadataPropertiesId);
            }

            OnFavoriteRemoved(metadataProperty);
            await SaveFavoritesAsync();
        }

        private void OnFavoriteRemoved(MetadataProperty metadataProperty)
        {
            metadataProperty.IsFavorite = false;
            FavoriteRemoved?.Invoke(metadataProperty);
        }

        /// <summary>
        /// Save the favorites to a json file.
        /// </summary>
        private async Task SaveFavoritesAsync()
        {
            // The whole lookup is written each time, indented; File.CreateText replaces the
            // existing file.
            string jsonContent = JsonConvert.SerializeObject(_favoritesLookup, Formatting.Indented);

            string filePath = MetadataFavoritesPath;

            // await using disposes the writer after the write, which flushes the text to the file.
            await using StreamWriter writer = File.CreateText(filePath);
            await writer.WriteAsync(jsonContent);
        }

        public HashSet<string> GetFavorites(Guid metadataPropertiesId)
        {
            if (_favoritesLookup.TryGetValue(metadataPropertiesId, out HashSet<string> propertyNameSet))
            {
                // Returns the stored set itself, so changes made by a caller change the lookup.
                return propertyNameSet;
            }
            else
            {
                return new HashSet<string>();
            }
        }

        public bool IsSelectedFavorite(MetadataProperty metadataProperty)
        {
            // Requires both the Guid entry and an exact, case-sensitive key match.
            return _favoritesLookup.TryGetValue(metadataProperty.MetadataPropertiesId, out HashSet<string> propertyNameSet) &&
                propertyNameSet.Any(propertyName => propertyName == metadataProperty.Key);
        }

        internal void AbortAwaitingMetadataConfirmationTrigger(Action confirmAction, Action declineAction)
        {
            // Resolves the service on each call, then shows the container; the button callbacks
            // are attached after CreateNotification has been called.
            _notificationService = CalnoDex.GetService<ICalriNiaNotificationService>();
            _notificationService.CreateNotification(_abortAwaitingMetadataConfirmation);
            _abortAwaitingMetadataConfirmation.AssignCallbacksToButtons(confirmAction, declineAction);
        }
    }
}
