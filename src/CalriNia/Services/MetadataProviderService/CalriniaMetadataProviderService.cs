/*
 * Turns the metadata parsed from each imported Evdarex model into a Metadata record keyed by
 * hierarchy tree element identifiers, and reports progress through two events. Once all registered
 * services are initialized, the service subscribes to EvdarexLoader.ModelImported. Each import
 * starts an asynchronous parse and, at the same moment, registers a handler with the hierarchy
 * service for its Ready status. That handler waits for the parse to end, matches the tree to the
 * model by name and by root GameObject, then re-keys each parsed entry from its Evdarex Uuid to
 * the identifier of the tree element built for the same GameObject. Import state moves from
 * Processing to Parsed, None or Failed, then to Ready, and MetadataReady follows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Services.MetadataProviderService.Evdarex;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;
using CalriNia.Ares.CadExchangerIntegration;
using evdarex;

namespace CalriNia.Services.MetadataProviderService
{
    
    
    public class CalriniaMetadataProviderService : BaseVeldeLinService, ICalriNiaMetadataProviderService
    {
        private CalriNiaMetadataProviderServiceConfiguration _metadataServiceConfig;
        /// <summary>
        /// Fetched in SubscribeToEvents before ModelImported is subscribed, so the import handler
        /// can register with it.
        /// </summary>
        private CalriNiaHierarchyService _hierarchyService;
        
        #region Service Setup

        [UsedImplicitly]
        public CalriniaMetadataProviderService() { }

        public CalriniaMetadataProviderService(CalriNiaMetadataProviderServiceConfiguration metadataProfile, Type appServiceInterfaceType) : base(metadataProfile, appServiceInterfaceType)
        {
            UpdateConfig(metadataProfile);
        }

        #endregion
        
        #region BaseVeldeLinService Implementation

        /// <summary>
        /// The cast yields null for any other configuration subtype, and UpdateConfig then returns
        /// without changing anything. Subscribing to model imports waits for the
        /// all-services-initialized callback because it needs the hierarchy service from the
        /// registry.
        /// </summary>
        public void Initialize(BaseCalriNiaMetadataServiceConfiguration metadataServiceConfig, Type metadataServiceInterface)
        {
            InitializeProfile(metadataServiceConfig, metadataServiceInterface);
            var metadataServiceConfiguration = metadataServiceConfig as CalriNiaMetadataProviderServiceConfiguration;
            UpdateConfig(metadataServiceConfiguration);
            CalnoDex.RegisterToAllServicesInitializedEvent(CalnoDex_RegisterToAllServicesInitializedEvent);
        }

        private void UpdateConfig(CalriNiaMetadataProviderServiceConfiguration metadataProfile)
        {
            if (metadataProfile == null)
            {
                return;
            }
            // Rebuilds the app service configuration from the profile's own fields, with the last
            // argument fixed to false, and writes the same instance back to the profile and to
            // this service.
            var configuration = new VeldeLinServiceConfiguration(metadataProfile.MetadataServiceImplementation, metadataProfile.AppServiceConfiguration.AppServiceName, metadataProfile.AppServiceConfiguration.InitializationPriority, metadataProfile, metadataProfile.StartMainThreadDispatcherDuringInitialization, metadataProfile.StopMainThreadDispatcherAfterInitialization, false);
            metadataProfile.AppServiceConfiguration = configuration;
            ServiceConfiguration = configuration;
            _metadataServiceConfig = metadataProfile;
            // Seeded from the profile here and kept in step afterwards by the state-changed
            // handler subscribed below.
            IsListeningForMetadata = _metadataServiceConfig.IsListeningForMetadataEnabled;
            _metadataServiceConfig.MetadataEnabledStateChanged += CalriNiaMetadataProviderServiceConfiguration_MetadataEnabledStateChanged;
        }

        public override void InitializeSelf()
        {
            base.InitializeSelf();
            // Reports success at once; the event wiring happens later, in the
            // all-services-initialized callback.
            OnInitializationCompletedSuccessfully();
        }

        public override void OnApplicationQuit()
        {
            UnsubscribeFromEvents();
            base.OnApplicationQuit();
        }

        #endregion BaseVeldeLinService Implementation

        #region Service Setup Confirmation and Event Subscription

        private void CalnoDex_RegisterToAllServicesInitializedEvent(CalnoDex.ServiceRegistryEventArgs eventArgs)
        {
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            _hierarchyService = CalnoDex.GetService<CalriNiaHierarchyService>();
            EvdarexLoader.ModelImported += EvdarexLoader_ModelImported;
        }

        private void UnsubscribeFromEvents()
        {
            if (_metadataServiceConfig != null)
            {
                _metadataServiceConfig.MetadataEnabledStateChanged -= CalriNiaMetadataProviderServiceConfiguration_MetadataEnabledStateChanged;
            }
            _hierarchyService = CalnoDex.GetService<CalriNiaHierarchyService>();
            EvdarexLoader.ModelImported -= EvdarexLoader_ModelImported;
        }

        #endregion Service Setup Confirmation and Event Subscription
        
        public event Action<Metadata, MetadataImportState> MetadataImportStateChanged;
        public event Action<Metadata, HierarchyTree> MetadataReady;

        /// <summary>
        /// Checked when an import arrives and again once parsing has ended, so turning it off
        /// mid-parse marks that import Failed.
        /// </summary>
        public bool IsListeningForMetadata { get; private set; }
        public bool EnableVerboseLogging { get; set; }

        private void CalriNiaMetadataProviderServiceConfiguration_MetadataEnabledStateChanged(bool newState)
        {
            IsListeningForMetadata = newState;
        }

        #region Metadata Workflow

        /// <summary>
        /// Each call owns its own metadata, lookup and flag, which the local hierarchy handler
        /// captures, so overlapping imports do not share state.
        /// </summary>
        private async void EvdarexLoader_ModelImported(EvdarexImportInfo evdarexImportInfo)
        {
            if (!IsListeningForMetadata)
            {
                return;
            }
            
            var evdarexModel = evdarexImportInfo.EvdarexModel;
            var modelName = evdarexModel.Name().ToString();
            var rootObject = evdarexImportInfo.RootObject;
            // Set once the parsing attempt ends, with a result, an empty one or an error; the
            // hierarchy handler waits on it.
            bool isParsingAttemptDone = false;
            
            var metadata = new Metadata()
            {
                Name = modelName,
            };
            // Replaced after a successful parse. The handler reads this variable only after
            // isParsingAttemptDone is set, so it sees the filled lookup.
            var uuidToGameObjectLookup = new Dictionary<Guid, GameObject>();
            
            OnMetadataImportStateChanged(metadata, MetadataImportState.Processing);
            
            // Registered before the parse starts so the handler is already in place while parsing
            // runs; the handler itself waits for the flag.
            _hierarchyService.Register(HierarchyStatus.Ready, HierarchyService_HierarchyAvailable);

            async void HierarchyService_HierarchyAvailable(BaseTreeEventArgs treeEventArgs)
            {
                // The tree can become ready before the parse ends; this polls until one of the
                // three parse outcomes has set the flag.
                await UniTask.WaitUntil(() => isParsingAttemptDone);

                if (!IsListeningForMetadata)
                {
                    OnMetadataImportStateChanged(metadata, MetadataImportState.Failed);
                    Debug.LogError($"[{nameof(CalriniaMetadataProviderService)}] Metadata listening was disabled while still processing \"{modelName}\"..");
                    return;
                }
                
                // Other models' trees also raise Ready; returning without unregistering keeps the
                // handler waiting for this model's tree.
                if (treeEventArgs.HierarchyTree.Name != metadata.Name)
                {
                    return;
                }

                // None or Failed leaves nothing to remap, so the handler unregisters for good.
                if (metadata.ImportState != MetadataImportState.Parsed)
                {
                    _hierarchyService.Unregister(HierarchyStatus.Ready, HierarchyService_HierarchyAvailable);
                    return;
                }

                HierarchyTreeElement rootElement = null;
                // If several roots carry the model's name, the last one whose GameObject is the
                // imported root is kept; a root with another GameObject ends the call with the
                // handler still registered.
                foreach (var hierarchyTreeElement in treeEventArgs.Roots)
                {
                    if (hierarchyTreeElement.HierarchyTree.Name != metadata.Name)
                    {
                        continue;
                    }
                    if (hierarchyTreeElement.ModelNode.gameObject.GetInstanceID() != rootObject.GetInstanceID())
                    {
                        Debug.LogWarning("The Tree Elements Instance ID does not match the expected root..", hierarchyTreeElement.ModelNode.gameObject);
                        return;
                    }
                    rootElement = hierarchyTreeElement;
                }
                
                if (rootElement == null)
                {
                    _hierarchyService.Unregister(HierarchyStatus.Ready, HierarchyService_HierarchyAvailable);
                    Debug.LogError($"Could not find the root Node of \"{metadata.Name}\"..");
                    return;
                }

                var allLeaves = rootElement.AllChildren;
                // Maps each descendant's GameObject to its tree identifier, the second step of the
                // Uuid to GameObject to identifier chain used by RemapEvdarexGuids.
                var leafToIdentifierLookup = allLeaves.ToDictionary(leaf => leaf.ModelNode.gameObject, leaf => leaf.HierarchyTreeElementIdentifier);
                // Set before remapping because RemapEvdarexGuids copies this Id into every entry's
                // MetadataId.
                metadata.Id = rootElement.HierarchyTreeElementIdentifier;

                // The loop in RemapEvdarexGuids adds keys to metadata's own dictionary. A Dictionary
                // cannot be changed while it is being enumerated, so the loop walks this copy
                // instead.
                var metadataInformation = new Dictionary<Guid, MetadataProperties>(metadata.MetadataInformation);
                // Emptied so that only entries remapped to a tree identifier remain; entries the
                // remap skips are dropped.
                metadata.MetadataInformation.Clear();
                RemapEvdarexGuids(metadataInformation, uuidToGameObjectLookup, leafToIdentifierLookup, ref metadata, allLeaves);
                _hierarchyService.Unregister(HierarchyStatus.Ready, HierarchyService_HierarchyAvailable);
                OnMetadataImportStateChanged(metadata, MetadataImportState.Ready);
                // Defers MetadataReady to a later continuation than the Ready state change.
                await Task.Yield();
                OnMetadataReady(metadata, treeEventArgs.HierarchyTree);
            }
            
            var stopWatch = new Stopwatch();
            stopWatch.Start();
            // Every outcome below sets isParsingAttemptDone; a path that did not would leave the
            // hierarchy handler waiting indefinitely.
            try
            {
                var metadataInformation = await EvdarexMetadataParser.TryParseMetadataAsync(evdarexModel, EnableVerboseLogging);
                if (metadataInformation != null && metadataInformation.Any())
                {
                    // Stopped right after the parse, so the logged time covers only the parse; the
                    // later Stop has no further effect on this path.
                    stopWatch.Stop();
                    metadata.MetadataInformation = metadataInformation;
                    // Keyed by each scene graph element's Uuid, keeping only the first GameObject
                    // per Uuid: elements with Uuid U1 on objects A and B give U1 → A.
                    uuidToGameObjectLookup = evdarexImportInfo.GameObjectToSceneGraphElementLookup.GroupBy(kvp => kvp.Value.Uuid(), kvp => kvp.Key).ToDictionary(group => group.Key, group => group.First());
                    // Fails when one GameObject sits under two Uuids, such as U1 → A and U2 → A,
                    // because both entries would then map to A's single tree identifier.
                    if (!uuidToGameObjectLookup.GroupBy(kvp => kvp.Value, kvp => kvp).Where(group => group.Count() > 1).Select(group => group.Key).Any())
                    {
                        Debug.Log($"Successfully extracted Metadata of the Model \"{modelName}\" in '{stopWatch.ElapsedMilliseconds}' ms..", rootObject);
                    }
                    else
                    {
                        OnMetadataImportStateChanged(metadata, MetadataImportState.Failed);
                        Debug.LogError($"[{nameof(CalriniaMetadataProviderService)}] There was an issue in the Metadata Parsing of \"{modelName}\", as there are multiple Scene Graph Elements referencing the same GameObject which is not supported..");
                    }
                    // Reads the state stored by OnMetadataImportStateChanged, so a Failed result
                    // from the duplicate check is not overwritten with Parsed.
                    if (metadata.ImportState != MetadataImportState.Failed)
                    {
                        OnMetadataImportStateChanged(metadata, MetadataImportState.Parsed);
                    }
                    isParsingAttemptDone = true;
                }
                else
                {
                    // An empty or null parse result is reported as None rather than Failed.
                    OnMetadataImportStateChanged(metadata, MetadataImportState.None);
                    isParsingAttemptDone = true;
                }
                
            }
            catch (Exception exception)
            {
                OnMetadataImportStateChanged(metadata, MetadataImportState.Failed);
                Debug.LogError($"[{nameof(CalriniaMetadataProviderService)}] There was an error while processing the Metadata of \"{modelName}\":\n{exception}");
                isParsingAttemptDone = true;
            }
            stopWatch.Stop();
        }

        private void RemapEvdarexGuids(Dictionary<Guid, MetadataProperties> metadataInformation, Dictionary<Guid, GameObject> metadataToGameObjectLookup, Dictionary<GameObject, Guid> leafToIdentifierLookup, ref Metadata remappedMetadata, List<HierarchyTreeElement> leaves)
        {
            foreach (var (metadataUuid, metadataProperty) in metadataInformation)
            {
                // Unity's overloaded equality also treats a destroyed GameObject as null here.
                if (!metadataToGameObjectLookup.TryGetValue(metadataUuid, out var leafGameObject) || leafGameObject == null)
                {
                    Debug.LogWarning($"Could not find a referenced GameObject for the Metadata with Uuid \"{metadataUuid}\"! Skipping this Element..");
                    continue;
                }
                
                if (!leafToIdentifierLookup.TryGetValue(leafGameObject, out var leafIdentifier) || leafIdentifier == Guid.Empty)
                {
                    Debug.LogWarning($"Could not find the Hierarchy Tree Element with Instance ID \"{leafGameObject.GetInstanceID()}\" for the Metadata with Uuid \"{metadataUuid}\"! Skipping this Element..");
                    continue;
                }

                foreach (var property in metadataProperty.Properties.Values)
                {
                    property.MetadataPropertiesId = leafIdentifier;
                }
                
                // On a key collision the entry stored first stays, and this one is not stored but
                // is still updated below. The warning is logged only when a tree element with that
                // identifier is found.
                if (!remappedMetadata.MetadataInformation.TryAdd(leafIdentifier, metadataProperty))
                {
                    var debugObject = leaves.FirstOrDefault(x => x.HierarchyTreeElementIdentifier.Equals(leafIdentifier))?.ModelNode.gameObject;
                    remappedMetadata.MetadataInformation.TryGetValue(leafIdentifier, out var storedMetadataProperty);
                    var objectName = debugObject != null ? debugObject.name : leafIdentifier.ToString();
                    if (debugObject != null)
                    {
                        Debug.LogWarning($"Could not add the Metadata Properties for \"{objectName}\" as there is already an existing Key ({leafIdentifier}) in the Dictionary..\nStored Name: {storedMetadataProperty.Name}\nBroken Name: {metadataProperty.Name}", debugObject != null ? debugObject : null);
                    }
                }

                metadataProperty.MetadataId = remappedMetadata.Id;
                metadataProperty.Id = leafIdentifier;
                // leafIdentifier comes from a lookup built over these same leaves, so a match
                // exists when the hierarchy handler makes the call.
                metadataProperty.HierarchyIndex = leaves.FirstOrDefault(x => x.HierarchyTreeElementIdentifier.Equals(leafIdentifier)).HierarchyTreeElementIndex;
                // Parsed entries without a name take the GameObject's name.
                if (string.IsNullOrEmpty(metadataProperty.Name))
                {
                    metadataProperty.Name = leafGameObject.name;
                }
                
                if (EnableVerboseLogging)
                {
                    Debug.Log($"Successfully remapped the Metadata Guid \"{metadataUuid}\" to the Hierarchy Tree Element \"{leafGameObject.name}\" with Identifier \"{leafIdentifier}\"..", leafGameObject);
                }
            }
        }
        
        #endregion Metadata Workflow

        #region Event Invoking

        /// <summary>
        /// Stores the state on metadata before raising the event, so later checks of
        /// metadata.ImportState see it; listeners are notified even when the state is unchanged.
        /// </summary>
        private void OnMetadataImportStateChanged(Metadata metadata, MetadataImportState importState)
        {
            if (metadata.ImportState != importState)
            {
                metadata.ImportState = importState;
            }
            
            MetadataImportStateChanged?.Invoke(metadata, importState);
        }

        private void OnMetadataReady(Metadata metadata, HierarchyTree hierarchyTree)
        {
            MetadataReady?.Invoke(metadata, hierarchyTree);
        }

        #endregion Event Invoking
    }
}
