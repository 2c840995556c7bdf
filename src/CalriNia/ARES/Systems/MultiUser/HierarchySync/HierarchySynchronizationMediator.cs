/*
 * Keeps selected hierarchy element properties in step across a multi-user session. It records
 * every hierarchy tree the hierarchy service creates, keyed by the GameObject of its first root.
 * Once that root has a network ID, it subscribes to the tree's property changes and opens a
 * backlog for it. Local changes made through the service are serialized per element network ID and
 * sent with the tree's ID and the index of the property type. Incoming changes are applied at
 * once, or stored in the backlog and retried by a main-thread coroutine while the tree or element
 * cannot be resolved yet. Session creation, session join and model sharing decide when a tree
 * joins synchronization, and destroying or deleting a tree removes its subscription and its
 * backlog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.CoroutineUtils;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.FileSharing;
using UnityEngine;
using CoroutineUtils = CalriNia.VeldeLin.Utilities.CoroutineUtils;

namespace CalriNia.ARES.Systems.MultiUser.HierarchySync
{
    /// <summary>
    /// Initialize must run before any callback fires, because the service fields, the synchronized
    /// type list and every event subscription are set up there.
    /// </summary>
    public class HierarchySynchronizationMediator : BaseCalnoDexMediator
    {
        #region Serialized Fields

        /// <summary>
        /// Profile whose PropertyTypes choose which of the default profile's property types are
        /// synchronized; it is read once, in GetSynchronizedPropertyTypes.
        /// </summary>
        [SerializeField]
        private HierarchyTreeProfile _synchronizedHierarchyElementProperties = default;

        /// <summary>
        /// Supplies the file sharing mediator and the BeforeModelDeleted event, so it must be
        /// assigned before Initialize subscribes to them through it.
        /// </summary>
        [SerializeField]
        private SceneManagementMediator _sceneManagementMediator = default;
        #endregion

        /// <summary>
        /// Resolved through the scene management mediator on each access instead of being stored.
        /// </summary>
        private FileSharingMediator _fileSharingMediator
        {
            get
            {
                return _sceneManagementMediator.FileSharingMediator;
            }
        }

        /// <summary>
        /// Raised with the applied property type and true after a received batch is handled, and
        /// once per stored property index of each resolved tree in every backlog pass.
        /// </summary>
        public Action<Type, bool> RemoteHierarchyElementPropertyUpdateApplied = default;

        /// <summary>
        /// Raised after a received batch with the last element whose property was set, or with null
        /// when none was set.
        /// </summary>
        public Action<HierarchyTreeElement> RemoteSelectionChanged = default;

        #region Components
        /// <summary>
        /// Reached through the multi-user service, so it can only be used after Initialize has
        /// assigned _multiUserService.
        /// </summary>
        private HierarchySyncSubService _hierarchySyncSubService
        {
            get
            {
                return _multiUserService.HierarchySync;
            }
        }
        #endregion

        #region Fields et al.

        /// <summary>
        /// Every tree reported as created, keyed by the GameObject of its first root's model node.
        /// A re-created root overwrites its entry, and the entry is removed before the tree is
        /// destroyed. Guarded by _lock.
        /// </summary>
        private readonly Dictionary<GameObject, HierarchyTree> _allCreatedHierarchyTrees = new Dictionary<GameObject, HierarchyTree>();

        /// <summary>
        /// Values that could not be applied yet, nested as tree network ID, then index into
        /// _synchronizedPropertyTypes, then element network ID to serialized bytes. A newer value
        /// for the same element overwrites the older one, so only the latest is kept.
        /// </summary>
        private readonly Dictionary<uint, Dictionary<int, Dictionary<uint, byte[]>>> _hierarchyTreePropertyChangesBacklog = new Dictionary<uint, Dictionary<int, Dictionary<uint, byte[]>>>();
        /// <summary>
        /// Guards both dictionaries above; the backlog coroutine releases it around each yield and
        /// takes it again afterwards.
        /// </summary>
        private readonly object _lock = new object();

        /// <summary>
        /// One serializer is used for outgoing ValueToBytes and incoming SetValueFromBytes, so both
        /// directions share the same binary form.
        /// </summary>
        private readonly BinarySerializationProvider _serializationProvider = new BinarySerializationProvider();
        /// <summary>
        /// Ordered synchronized types. Their positions are the property type indices sent over the
        /// network, so a received index only names the intended type when both peers build the same
        /// array.
        /// </summary>
        private Type[] _synchronizedPropertyTypes;
        private IHierarchyService _hierarchyService;
        private MultiUserService _multiUserService;

        /// <summary>
        /// Switching from false to true queues a start of ApplyBacklogCoroutine. Setting true while
        /// already true does nothing, so repeated backlog additions do not start further coroutines
        /// through this setter. Setting false makes the running coroutine leave its loop after the
        /// current pass.
        /// </summary>
        private bool ApplyBacklogIsActive
        {
            get
            {
                return _applyBacklogIsActive;
            }

            set
            {
                if (value == _applyBacklogIsActive) return;
                _applyBacklogIsActive = value;
                // The start is queued on the main-thread queue instead of run here, so the
                // caller's thread does not decide where the coroutine runs.
                if (_applyBacklogIsActive)
                    CalnoDex.EnqueueActionToMainThreadQueue(() => CalnoDex.RemoteStartCoroutine(ApplyBacklogCoroutine()));
            }
        }
        private bool _applyBacklogIsActive;

        /// <summary>
        /// Network IDs reserved for the space root tree's non-model nodes. The host sets them in
        /// ReceivedNetworkIdsForSpaceRootObjects, clients in RPC_ReceiveSpaceRootTreeIds, and the
        /// host hands them to each joining client.
        /// </summary>
        List<uint> _spaceRootTreeIds;
        #endregion

        #region Initialization methods

        /// <summary>
        /// Order matters here: the services must be fetched before GetSynchronizedPropertyTypes
        /// reads the default profile, and the type list must exist before any handler can create a
        /// backlog or send changes.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            _multiUserService = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();

            // Computed before the subscriptions below, so no callback can see a null type list.
            _synchronizedPropertyTypes = GetSynchronizedPropertyTypes();

            // Created trees are recorded so that registration, state requests and incoming changes
            // can later find a tree from its root GameObject.
            _hierarchyService.Register(HierarchyStatus.Created, HierarchyService_TransformTreeCreated);
            _hierarchyService.Register(HierarchyStatus.BeforeDestroy, HierarchyService_TransformTreeDestroyed);

            // Peer state requests feed the send path and received batches feed the apply path
            // further down.
            _multiUserService.HierarchyPropertyStatesRequested += HierarchySync_PropertyStatesRequested;
            _multiUserService.ReceivedHierarchyPropertyChanges += HierarchySync_ReceivedPropertyChanges;
            
            // Remote models join after their import and ID assignment, this peer's own shared
            // models after their IDs are assigned; each handler checks IsLocalImport, so a model
            // is registered by only one of the two.
            _fileSharingMediator.ModelImportFinishedAndNetworkIDsAssigned +=
                FileSharing_ModelImportFinishedAndNetworkIdsAssigned;
            _fileSharingMediator.NetworkIdsForOwnSharedContentAssigned +=
                FileSharing_NetworkIdsAssignedForOwnSharedContent;

            // The tree is unsubscribed before deletion, while its root still has a network ID and
            // a recorded tree.
            _sceneManagementMediator.BeforeModelDeleted += SceneManager_BeforeModelDeleted;


            // Session events drive the space root tree's IDs: the session creator reserves them,
            // and a joining client asks the host for them.
            _multiUserService.SessionCreated += MultiUserService_SessionCreated;
            _multiUserService.SessionJoined += MultiUserService_SessionJoined;
            _multiUserService.ConnectionStateChanged += MultiUserService_ConnectionStateChanged;

        }

        /// <summary>
        /// Runs on every connection state change. When the service reports no session, it
        /// unsubscribes the tree under the space root tree's first root and drops its backlog.
        /// Exceptions are logged instead of being passed back to the event.
        /// </summary>
        private void MultiUserService_ConnectionStateChanged(ConnectionState connectionState)
        {
            if (!_multiUserService.IsInSession)
            {
                try
                {
                    var hierarchyTree = _hierarchyService.SpaceRootTree.Roots[0];
                    var treeRootObject = hierarchyTree.ModelNode.gameObject;
                    // Does nothing when this root has no network ID; see the GameObject overload.
                    UnregisterHierarchyTreeFromPropertySynchronization(treeRootObject);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>
        /// A joining client asks the host for the space root IDs, passing its own connection ID;
        /// the answer arrives in RPC_ReceiveSpaceRootTreeIds.
        /// </summary>
        private void MultiUserService_SessionJoined(SessionInfo sessionInfo)
        {
            _multiUserService.RemoteMethod(this, nameof(RPC_RequestStateFromHost), _multiUserService.LocalConnectionId);
        }

        /// <summary>
        /// Called through RemoteMethod. Peers in the client role return at once; the others answer
        /// with the stored space root IDs and their own connection ID.
        /// </summary>
        private void RPC_RequestStateFromHost(int issuerId)
        {
            if (_multiUserService.Role == MultiUserRole.Client)
                return;
            _multiUserService.RemoteMethod(this, nameof(RPC_ReceiveSpaceRootTreeIds),
                _spaceRootTreeIds.ToArray(),
                _multiUserService.LocalConnectionId);
        }

        /// <summary>
        /// Client side of the space root handshake. It stores the host's ID list, registers it for
        /// the filtered set of nodes the host reserved IDs for, and then subscribes the space root
        /// tree.
        /// </summary>
        private void RPC_ReceiveSpaceRootTreeIds(uint[] ids,int connectionId)
        {
            CalnoDex.DebugLog($"Received network ids for space root.");
            // The host ignores the answer because it already registered its own IDs in
            // ReceivedNetworkIdsForSpaceRootObjects.
            if (_multiUserService.Role == MultiUserRole.Host)
            {
                CalnoDex.DebugLog("We are host. Skipped network ids.",this);
                return;
            }

            _spaceRootTreeIds = ids.ToList();
            // Uses the same filter as MultiUserService_SessionCreated. The host reserved its IDs
            // for exactly that selection, so the two filters must stay identical. An imported
            // model's elements get theirs when the model is shared, on every peer alike.
            var roots = _hierarchyService.SpaceRootTree.HierarchyNodes.Where(i =>
                    i.HierarchyTreeElementType != HierarchyTreeElementType.Model &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.Annotation &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.PolylineAnnotation &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.SphereRegionAnnotation &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.CuttingSurface)
                .Select(j => j.ModelNode.gameObject).ToList();
            CalnoDex.DebugLog($"Registering network ids for client.",this);
            
            // The IDs arrive as a bare array with no object references, so matching them to nodes
            // depends on this list matching the host's selection.
            _multiUserService.RegisterNewNetworkIds(roots, _spaceRootTreeIds);

            // Registration looks up the root's network ID, so it has to come after the IDs are
            // registered above.
            RegisterHierarchyTreeForPropertySynchronization(_hierarchyService.SpaceRootTree);
        }

        /// <summary>
        /// Host side: when this peer creates a session, it asks for IDs for the space root tree's
        /// nodes that are not models, annotations or cutting surfaces. The reply goes to
        /// ReceivedNetworkIdsForSpaceRootObjects.
        /// </summary>
        private void MultiUserService_SessionCreated(SessionInfo sessionInfo)
        {
            var roots = _hierarchyService.SpaceRootTree.HierarchyNodes.Where(i =>
                    i.HierarchyTreeElementType != HierarchyTreeElementType.Model &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.Annotation &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.PolylineAnnotation &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.SphereRegionAnnotation &&
                    i.HierarchyTreeElementType != HierarchyTreeElementType.CuttingSurface)
                .Select(j => j.ModelNode.gameObject).ToList();
            // The space root request uses ImportId 0, while tool requests carry the import IDs
            // their caller passes in.
            var requestNetIdInfo = new SharedNetworkIdInfo()
            {
                ImportId = 0,
                SharedObjects = roots,
                ReceivedIdCallback = ReceivedNetworkIdsForSpaceRootObjects
            };
            CalnoDex.DebugLog($"Requesting net ids. Number of objects: {roots.Count}",this);
            _multiUserService.RequestAndReserveNetworkIdentities(requestNetIdInfo);
            
        }

        /// <summary>
        /// Callback for the host's reservation. It registers the IDs, keeps them for clients that
        /// join later, and subscribes the space root tree, whose root now has an ID.
        /// </summary>
        private void ReceivedNetworkIdsForSpaceRootObjects(SharedNetworkIdInfo sharedNetworkIdInfo)
        {
            CalnoDex.DebugLog($"Received network ids for space root (188).",this);
            _multiUserService.RegisterNewNetworkIds(sharedNetworkIdInfo.SharedObjects,
                sharedNetworkIdInfo.NetworkIds);
            // Stored so that RPC_RequestStateFromHost can send the same IDs to every client that
            // joins afterwards.
            _spaceRootTreeIds = sharedNetworkIdInfo.NetworkIds.ToList();
            RegisterHierarchyTreeForPropertySynchronization(_hierarchyService.SpaceRootTree);
        }

        /// <summary>
        /// Sends one reservation request per tool object, pairing toolObjects[i] with importIds[i].
        /// For example, two tools with import IDs 7 and 9 give two separate requests. importIds
        /// must have at least as many entries as toolObjects, or the list indexer throws.
        /// </summary>
        public void AssignToolsObjectNetworkIds(List<GameObject> toolObjects, List<int> importIds)
        {
            CalnoDex.DebugLog("Assigning tools to network ids.",this);

            for (var i = 0; i < toolObjects.Count; i++)
            {
                var toolObject = toolObjects[i];
                var importId = importIds[i];
                var requestNetIdInfo = new SharedNetworkIdInfo()
                {
                    ImportId = importId,
                    SharedObjects = new GameObject[] {toolObject},
                    ReceivedIdCallback = ReceiveNetworkIdsForToolObject
                };
                _multiUserService.RequestAndReserveNetworkIdentities(requestNetIdInfo);
            }
        }

        /// <summary>
        /// Registers the reserved IDs for the single tool object of one request; tools are not
        /// subscribed for property sync here.
        /// </summary>
        private void ReceiveNetworkIdsForToolObject(SharedNetworkIdInfo sharedNetworkIdInfo)
        {
            var toolObject = sharedNetworkIdInfo.SharedObjects;
            var netId = sharedNetworkIdInfo.NetworkIds;
            CalnoDex.DebugLog("Received network ids for tools",this);
            _multiUserService.RegisterNewNetworkIds(toolObject, netId);
        }

        /// <summary>
        /// Subscribes the tree recorded under the first root's GameObject and opens its backlog. It
        /// returns without doing either when the root has no network ID yet, or when no tree is
        /// recorded for that root.
        /// </summary>
        private void RegisterHierarchyTreeForPropertySynchronization(HierarchyTree spaceRootTree)
        {
            CalnoDex.DebugLog("Registering hierarchy tree for property sync...",this);
            var treeRootObject = spaceRootTree.Roots[0].ModelNode.gameObject;

            var wasIdReceived = _multiUserService.TryGetIdByReference(treeRootObject, out var treeNetworkID);

            if (!wasIdReceived)
            {
                CalnoDex.DebugLog("Trying to find Network ID of an unregistered Hierarchy Tree.",this);
                return;
            }

            lock (_lock)
            {
                // The subscription uses the shared property interface; which types actually go out
                // is decided in TreeElementProperties_Changed by _synchronizedPropertyTypes.
                if (_allCreatedHierarchyTrees.ContainsKey(treeRootObject))
                    _allCreatedHierarchyTrees[treeRootObject]
                        .RegisterProperty<IHierarchyElementProperty>(TreeElementProperties_Changed);

                else
                {
                    CalnoDex.DebugLogError(
                        "Could not identify Hierarchy Tree to sync with Root Object: " + treeRootObject.name,this);
                    return;
                }
            }

            // Called outside the lock; the backlog method takes _lock itself.
            CreatePropertyChangesBacklogForHierarchyTree(treeNetworkID);
            CalnoDex.DebugLog("Done registering hierarchy tree.",this);
        }

        /// <summary>
        /// Keeps the default profile's types that also appear in the serialized profile, in the
        /// default profile's order. For example, default types [A, B, C, D] with D and B selected
        /// give [B, D], so B gets index 0 and D index 1. Selected types missing from the default
        /// profile are dropped.
        /// </summary>
        private Type[] GetSynchronizedPropertyTypes()
        {
            var synchronizedPropertyTypes = new List<Type>();

            Type[] allPropertyTypes = _hierarchyService.DefaultHierarchyProfile.PropertyTypes;

            for (int allPropertyTypesIndex = 0, allPropertyTypesLength = allPropertyTypes.Length;
                 allPropertyTypesIndex < allPropertyTypesLength;
                 allPropertyTypesIndex++)
                if (_synchronizedHierarchyElementProperties.PropertyTypes.Contains(
                    allPropertyTypes[allPropertyTypesIndex]))
                    synchronizedPropertyTypes.Add(allPropertyTypes[allPropertyTypesIndex]);

            return synchronizedPropertyTypes.ToArray();
        }

        #endregion

        #region Hierarchy Tree Callbacks & Methods

        /// <summary>
        /// Records each newly created tree under its first root's model node GameObject; a later
        /// tree with the same root replaces the earlier entry.
        /// </summary>
        private void HierarchyService_TransformTreeCreated(BaseTreeEventArgs args)
        {
            var treeRootObject = args.HierarchyTree.Roots[0].ModelNode.gameObject;

            lock (_lock)
                _allCreatedHierarchyTrees[treeRootObject] = args.HierarchyTree;
        }

        /// <summary>
        /// Unsubscribes and drops the backlog before removing the entry, because unregistering
        /// looks the tree up in _allCreatedHierarchyTrees.
        /// </summary>
        private void HierarchyService_TransformTreeDestroyed(BaseTreeEventArgs args)
        {
            var treeRootObject = args.HierarchyTree.Roots[0].ModelNode.gameObject;

            UnregisterHierarchyTreeFromPropertySynchronization(treeRootObject);

            lock (_lock)
                if (_allCreatedHierarchyTrees.ContainsKey(treeRootObject))
                    _allCreatedHierarchyTrees.Remove(treeRootObject);
        }

        /// <summary>
        /// Handles remote imports only; local ones go through
        /// FileSharing_NetworkIdsAssignedForOwnSharedContent.
        /// </summary>
        private void FileSharing_ModelImportFinishedAndNetworkIdsAssigned(SceneFileInfo sceneFileInfo)
        {
            if (sceneFileInfo.IsLocalImport)
                return;
            RegisterHierarchyTreeForPropertySynchronization(sceneFileInfo);
        }

        /// <summary>
        /// Handles local imports only, once this peer's shared content has its IDs.
        /// </summary>
        private void FileSharing_NetworkIdsAssignedForOwnSharedContent(SceneFileInfo sceneFileInfo)
        {
            if (!sceneFileInfo.IsLocalImport)
                return;
            RegisterHierarchyTreeForPropertySynchronization(sceneFileInfo);
        }

        private void SceneManager_BeforeModelDeleted(
            object sender, SceneFileInfo sceneFileInfo)
        {
            UnregisterHierarchyTreeFromPropertySynchronization(sceneFileInfo);
        }

        /// <summary>
        /// Same steps as the HierarchyTree overload, but it finds the root through the model's
        /// local data. When remote model data is present, it then asks that model's owner for the
        /// tree's current values, which come back as received changes.
        /// </summary>
        private void RegisterHierarchyTreeForPropertySynchronization(SceneFileInfo sceneFileInfo)
        {
            CalnoDex.DebugLog("Registering hierarchy tree for property sync...",this);
            var treeRootObject = sceneFileInfo.LocalModelData.Roots[0].gameObject;

            var wasIdReceived = _multiUserService.TryGetIdByReference(treeRootObject, out var treeNetworkID);

            if (!wasIdReceived)
            {
                CalnoDex.DebugLog("Trying to find Network ID of an unregistered Hierarchy Tree.",this);
                return;
            }

            lock (_lock)
            {
                if (_allCreatedHierarchyTrees.ContainsKey(treeRootObject))
                    _allCreatedHierarchyTrees[treeRootObject]
                        .RegisterProperty<IHierarchyElementProperty>(TreeElementProperties_Changed);

                else
                {
                    CalnoDex.DebugLogError(
                        "Could not identify Hierarchy Tree to sync with Root Object: " + treeRootObject.name,this);
                    return;
                }
            }

            CreatePropertyChangesBacklogForHierarchyTree(treeNetworkID);

            // The request is made only after the backlog exists, so values that arrive before the
            // elements have IDs have a place to wait.
            if (sceneFileInfo.RemoteModelData != null)
            {
                CalnoDex.DebugLog($"Requesting property states for owner {sceneFileInfo.RemoteModelData.Owner} ...",this);
                _hierarchySyncSubService.RequestHierarchyPropertyStates(treeNetworkID,
                    sceneFileInfo.RemoteModelData.Owner);
            }
        }

        /// <summary>
        /// Checks each step from the model data down to the first root, so a model without local
        /// data or roots is ignored instead of throwing.
        /// </summary>
        private void UnregisterHierarchyTreeFromPropertySynchronization(SceneFileInfo sceneFileInfo)
        {
            if (sceneFileInfo == null || sceneFileInfo.LocalModelData == null)
                return;

            var roots = sceneFileInfo.LocalModelData.Roots;

            if (roots == null || roots.Count == 0)
                return;

            var firstRoot = roots[0];

            if (firstRoot == null || firstRoot.gameObject == null)
                return;

            var treeRootObject = firstRoot.gameObject;
            UnregisterHierarchyTreeFromPropertySynchronization(treeRootObject);
        }
        
        /// <summary>
        /// Does nothing when the root has no network ID. Otherwise it unsubscribes the recorded
        /// tree and removes its backlog. When no tree is recorded, it logs and leaves the backlog
        /// in place.
        /// </summary>
        private void UnregisterHierarchyTreeFromPropertySynchronization(GameObject treeRootObject)
        {
            var wasIdReceived = _multiUserService.TryGetIdByReference(treeRootObject, out var treeNetworkID);

            if (!wasIdReceived)
                return;

            lock (_lock)
            {
                if (_allCreatedHierarchyTrees.ContainsKey(treeRootObject))
                    _allCreatedHierarchyTrees[treeRootObject]
                        .UnregisterProperty<IHierarchyElementProperty>(TreeElementProperties_Changed);

                else
                {
                    Debug.Log("Could not identify Hierarchy Tree to sync with Root Object: " + treeRootObject.name,this);
                    return;
                }
            }

            RemovePropertyChangesBacklogForHierarchyTree(treeNetworkID);
        }

        #endregion

        #region Hierarchy Element Property Backlog Methods
        /// <summary>
        /// Creates backlogs for the hierarchy tree properties, so that 
        /// changes that happen before we can apply those changes are not lost.
        /// </summary>
        /// <param name="treeNetworkId">network ID for hierarchy tree</param>
        private void CreatePropertyChangesBacklogForHierarchyTree(uint treeNetworkId)
        {
            CalnoDex.DebugLog("Creating property change backlog...",this);
            lock (_lock)
            {
                // Keeps any entry already stored for this tree and adds one empty map per
                // synchronized property type that is still missing.
                if (!_hierarchyTreePropertyChangesBacklog.TryGetValue(treeNetworkId, out var backlogCollection))
                {
                    backlogCollection = new Dictionary<int, Dictionary<uint, byte[]>>();
                    _hierarchyTreePropertyChangesBacklog[treeNetworkId] = backlogCollection;
                }

                // Adding only the missing maps keeps values already backlogged for this tree, such
                // as changes received before it registered, for the coroutine to apply.
                foreach (var propertyType in _synchronizedPropertyTypes)
                {
                    // The key is the type's position in _synchronizedPropertyTypes, the same index
                    // senders put in their messages.
                    var propertyTypeIndex = Array.IndexOf(_synchronizedPropertyTypes, propertyType);
                    if (!backlogCollection.ContainsKey(propertyTypeIndex))
                        backlogCollection[propertyTypeIndex] = new Dictionary<uint, byte[]>();
                }
            }

            CalnoDex.DebugLog("Done creating property change backlog.",this);
        }
        /// <summary>
        /// Removes backlogs for the hierarchy tree
        /// </summary>
        /// <param name="treeNetworkID">network ID for hierarchy tree</param>
        private void RemovePropertyChangesBacklogForHierarchyTree(uint treeNetworkID)
        {
            // Removing the tree's entry discards any values still waiting for it.
            lock (_lock)
            {
                if (_hierarchyTreePropertyChangesBacklog.ContainsKey(treeNetworkID))
                    _hierarchyTreePropertyChangesBacklog.Remove(treeNetworkID);
            }
        }
        #endregion


        #region Hierarchy Property Sync Methods (Send)

        /// <summary>
        /// Sends local changes. Only results flagged CalledFromService are kept, the type is taken
        /// from the first result and must be synchronized, and each element with a network ID is
        /// serialized under that ID. Elements without IDs are skipped, and the batch goes out as
        /// one message for the tree, with -1 in the last argument.
        /// </summary>
        private void TreeElementProperties_Changed(object sender, PropertyMultipleEventArgs multiArgs)
        {
            // Outside a session nothing is sent and nothing is backlogged.
            if (!_multiUserService.IsInSession)
                return;

            //GET PROPERTY CHANGES SENT BY SERVICE
            var propertyServiceChanges = multiArgs.ResultProperties.Where(arguments => arguments.CalledFromService)
                .ToList();
            if (!propertyServiceChanges.Any())
                return;

            //GET PROPERTY TYPE
            var propertyType = multiArgs.ResultProperties[0].Result.GetType();

            //CHECK IF PROPERTY UPDATES SHOULD BE SYNCHRONIZED
            if (!_synchronizedPropertyTypes.Contains(propertyType))
                return;

            // The receiver turns this index, not the type itself, back into a type through its own
            // array.
            var propertyTypeIndex = Array.IndexOf(_synchronizedPropertyTypes, propertyType);

            var hierarchyTree = (HierarchyTree)sender;
            var changedElementIndexToPropertyValue = new Dictionary<uint, byte[]>();

            //GET HIERARCHY TREE NETWORK ID
            if (hierarchyTree == null)
            {
                CalnoDex.DebugLog("Could not find sending Hierarchy Tree.",this);
                return;
            }

            var wasIdReceived = _multiUserService.TryGetIdByReference(hierarchyTree.Roots[0].ModelNode.gameObject, out var treeNetworkID);

            if (!wasIdReceived)
            {
                CalnoDex.DebugLog("Trying to find Network ID of an unregistered Hierarchy Tree.",this);
                return;
            }

            //GET HIERARCHY TREE ELEMENT CHANGES
            foreach (var arguments in propertyServiceChanges)
            {
                var wasElementIdReceived = _multiUserService.TryGetIdByReference(arguments.Result.Reference.ModelNode.gameObject, out var elementNetworkID);

                if (!wasElementIdReceived)
                {
                    CalnoDex.DebugLog("Trying to find Network ID of an unregistered Hierarchy Tree " +
                                   $"Element: {arguments.Result.Reference.ModelNode.gameObject} for Property of type {propertyType}.",this);
                    continue;
                }

                // When one batch holds several results for the same element, the later bytes
                // overwrite the earlier ones.
                changedElementIndexToPropertyValue[elementNetworkID] =
                    arguments.Result.ValueToBytes(_serializationProvider);
            }

            // Sent even when every element was skipped; the map is empty then.
            _hierarchySyncSubService.SendHierarchyElementPropertyChanges(treeNetworkID, propertyTypeIndex,
                changedElementIndexToPropertyValue, -1);
        }

        /// <summary>
        /// Answers a peer's state request for one tree. For each synchronized type in order, it
        /// collects the serialized values of elements that have a network ID and hold that property
        /// with a non-default value, and sends them to requesterId. Once the tree is found, one
        /// message goes out per type, empty or not.
        /// </summary>
        private void HierarchySync_PropertyStatesRequested(uint treeNetworkId, int requesterId)
        {
            CalnoDex.DebugLog("Processing hierarchy tree property states request",this);

            GameObject hierarchyTreeRef;
            if (!_multiUserService.TryGetReferenceById(treeNetworkId, out hierarchyTreeRef))
            {
                CalnoDex.DebugLogError(
                    $"The reference object of the Hierarchy Tree with Network ID {treeNetworkId} could not be found",this);
                return;
            }

            HierarchyTree hierarchyTree = null;

            lock (_lock)
            {
                if (!_allCreatedHierarchyTrees.TryGetValue(hierarchyTreeRef, out hierarchyTree))
                {
                    CalnoDex.DebugLogError(
                        $"The reference object of the Hierarchy Tree with Network ID {treeNetworkId} could not be found",this);
                    return;
                }
            }

            CalnoDex.DebugLog("Collecting properties...",this);

            var hierarchyTreeElements = hierarchyTree.HierarchyNodes;
            var propertyElementNetworkIdToSerializedValues = new Dictionary<uint, byte[]>();

            foreach (var propertyType in _synchronizedPropertyTypes)
            {
                // One map is reused for every type; it is cleared here because the previous type's
                // values were already passed to the send call.
                propertyElementNetworkIdToSerializedValues.Clear();
                var propertyTypeIndex = Array.IndexOf(_synchronizedPropertyTypes, propertyType);

                foreach (var treeElement in hierarchyTreeElements)
                {
                    var wasIdReceived = _multiUserService.TryGetIdByReference(treeElement.ModelNode.gameObject, out var elementNetworkID);

                    if (!wasIdReceived)
                    {
                        CalnoDex.DebugLogWarning("Trying to find the Reference of an unregistered Hierarchy Tree Element.",this);
                        continue;
                    }

                    var propertySources = treeElement.Properties;
                    
                    if (!propertySources.ContainsKey(propertyType) || propertySources[propertyType] == null)
                    {
                        CalnoDex.DebugLogWarning($"Tree Element {treeElement.ModelNode.gameObject.name} does not have" +
                                          $" the required property {propertyType}.",this);
                        continue;
                    }

                    var propertySource = propertySources[propertyType];
                    // Values still at their default are not sent, so those elements keep whatever
                    // value the requester already has.
                    if (propertySource.HasDefaultValue)
                        continue;

                    propertyElementNetworkIdToSerializedValues[elementNetworkID] =
                        propertySource.ValueToBytes(_serializationProvider);
                }

                // Unlike local change messages, this reply is addressed to requesterId and passes
                // false as the last argument.
                _hierarchySyncSubService.SendHierarchyElementPropertyChanges(treeNetworkId, propertyTypeIndex,
                    propertyElementNetworkIdToSerializedValues, requesterId, false);
            }
        }
        #endregion

        #region Hierarchy Element Property Sync Methods (Receive/Apply)

        /// <summary>
        /// Every received batch may be backlogged when it cannot be applied yet.
        /// </summary>
        private void HierarchySync_ReceivedPropertyChanges(uint treeNetworkID,
            int propertyTypeIndex, Dictionary<uint, byte[]> changedPropertyValues)
        {
            ApplyHierarchyElementPropertyChanges(treeNetworkID, propertyTypeIndex, changedPropertyValues, true);
        }
        /// <summary>
        /// Applies hierarchy element property changes to existing hierarchy trees
        /// If the concerned hierarchy tree is not found, then these changes will
        /// be put in a backlog and applied later.
        /// </summary>
        /// <param name="treeNetworkID">network ID for hierarchy tree</param>
        /// <param name="propertyTypeIndex">Index of the synchronized property type</param>
        /// <param name="changedPropertyValues">dictionary that maps the network id of each element to its serialized property value</param>
        /// <param name="addToBacklogIfUnableToApply">flag that determines if we add changes to backlog if it is inapplicable</param>
        private void ApplyHierarchyElementPropertyChanges(uint treeNetworkID, int propertyTypeIndex,
            Dictionary<uint, byte[]> changedPropertyValues, bool addToBacklogIfUnableToApply)
        {
            // If the tree's root has no local reference yet, the whole batch goes to the backlog
            // when allowed, and nothing is applied.
            var wasFound = _multiUserService.TryGetReferenceById(treeNetworkID, out var hierarchyTreeRef);

            if (!wasFound)
            {
                if (addToBacklogIfUnableToApply)
                    AddHierarchyElementPropertyChangesToBacklog(treeNetworkID, propertyTypeIndex,
                        changedPropertyValues);

                CalnoDex.DebugLog("Trying to find the Reference of an unregistered Hierarchy Tree. " +
                               "Adding received Property Changes to backlog.",this);
                return;
            }

            HierarchyTree hierarchyTree = null;

            lock (_lock)
            {
                // A reference with no recorded tree is logged and the batch dropped, not
                // backlogged.
                if (!_allCreatedHierarchyTrees.TryGetValue(hierarchyTreeRef, out hierarchyTree))
                {
                    var e = new HierarchySyncException(
                        $"The reference object of the Hierarchy Tree with Network ID {treeNetworkID} could not be found",
                        HierarchySyncException.HierarchySyncExceptionType.Tree,
                        treeNetworkID);

                    CalnoDex.DebugLogError($"The reference object of the Hierarchy Tree with Network ID {treeNetworkID} could not be found",this);
                    return;
                }
            }

            // An index beyond the local type list means the sender synchronizes a type this peer
            // lacks; the batch is logged and dropped.
            if (_synchronizedPropertyTypes.Length <= propertyTypeIndex)
            {
                CalnoDex.DebugLogError("The requested Hierarchy Tree Property with index " +
                                $"{propertyTypeIndex} is not synchronized for Hierarchy Tree with Network ID {treeNetworkID}",this);
                return;
            }

            var propertyType = _synchronizedPropertyTypes[propertyTypeIndex];
            
            HierarchyTreeElement treeElementForLastPropertyChange = null;
            
            // An element that has no reference yet is backlogged on its own, and the loop goes on
            // applying the rest of the batch now.
            foreach (var elementNetworkID in changedPropertyValues.Keys)
            {
                var wasIdReceived = _multiUserService.TryGetReferenceById(elementNetworkID, out var elementObject);

                if (!wasIdReceived)
                {
                    if (addToBacklogIfUnableToApply)
                        AddHierarchyElementPropertyChangesToBacklog(treeNetworkID, propertyTypeIndex, elementNetworkID,
                            changedPropertyValues[elementNetworkID]);
                    CalnoDex.DebugLog("Trying to find the Reference of an unregistered Hierarchy Tree Element. " +
                                   "Adding received Property Changes to backlog.",this);
                    continue;
                }

                var treeElement = hierarchyTree.GetHierarchyNode(elementObject.transform);

                if (treeElement == null)
                {
                    CalnoDex.DebugLogError("Could not find Hierarchy Tree Element from network ID " +
                                      $"{elementNetworkID} for Property of Type {propertyType}",this);
                    return;
                }

                IHierarchyElementProperty property;

                if (!treeElement.Properties.TryGetValue(propertyType, out property))
                {
                    CalnoDex.DebugLogError(
                        $"Hierarchy Tree Element with network ID {elementNetworkID} does not" +
                        $" have Hierarchy Tree Element Property of Type {propertyType}",this);
                    return;
                }

                // The last element that reaches this point is the one reported through
                // RemoteSelectionChanged after the loop.
                treeElementForLastPropertyChange = treeElement;

                property.SetValueFromBytes(_serializationProvider,
                    changedPropertyValues[elementNetworkID], false);
            }

            // Both events fire even when no element was applied; RemoteSelectionChanged then
            // receives null.
            RemoteHierarchyElementPropertyUpdateApplied?.Invoke(propertyType,true);
            RemoteSelectionChanged?.Invoke(treeElementForLastPropertyChange);
        }


        /// <summary>
        /// Adds the property changes of several elements of the hierarchy to the backlog
        /// </summary>
        /// <param name="treeNetworkId">network ID for hierarchy tree</param>
        /// <param name="propertyTypeIndex">Index of the synchronized property type</param>
        /// <param name="changedPropertyValues">dictionary that maps the network id of each element to its serialized property value</param>
        private void AddHierarchyElementPropertyChangesToBacklog(uint treeNetworkId, int propertyTypeIndex, Dictionary<uint, byte[]> changedPropertyValues)
        {
            // Creates the tree entry and the property map on demand, copies each element value in,
            // overwriting older ones, and switches the apply coroutine on.
            lock (_lock)
            {
                if (!_hierarchyTreePropertyChangesBacklog.ContainsKey(treeNetworkId))
                    _hierarchyTreePropertyChangesBacklog[treeNetworkId] = new Dictionary<int, Dictionary<uint, byte[]>>()
                    {
                        {propertyTypeIndex, new Dictionary<uint, byte[]>()}
                    };

                var treeBacklog = _hierarchyTreePropertyChangesBacklog[treeNetworkId];

                if (!treeBacklog.TryGetValue(propertyTypeIndex, out var treePropertyBacklog))
                {
                    _hierarchyTreePropertyChangesBacklog[treeNetworkId][propertyTypeIndex] = new Dictionary<uint, byte[]>();
                    treePropertyBacklog = treeBacklog[propertyTypeIndex];
                }

                foreach (var elementNetworkId in changedPropertyValues.Keys)
                    treePropertyBacklog[elementNetworkId] = changedPropertyValues[elementNetworkId];

                // The setter only queues the coroutine start, so the coroutine does not run inside
                // this lock.
                ApplyBacklogIsActive = true;
            }
        }


        /// <summary>
        /// Adds the property change of the specified element of the hierarchy to the backlog
        /// </summary>
        /// <param name="treeNetworkId">network ID for hierarchy tree</param>
        /// <param name="propertyTypeIndex">Index of the synchronized property type</param>
        /// <param name="elementNetworkID">The element that needs the property change</param>
        /// <param name="changedPropertyValue">The serialized value of the property for the specified element</param>
        private void AddHierarchyElementPropertyChangesToBacklog(uint treeNetworkId, int propertyTypeIndex, uint elementNetworkID, byte[] changedPropertyValue)
        {
            // For a tree registered through CreatePropertyChangesBacklogForHierarchyTree, every
            // synchronized index already has a map. For an unknown tree, the entry is created here
            // with a map for this index only.
            lock (_lock)
            {
                if (!_hierarchyTreePropertyChangesBacklog.ContainsKey(treeNetworkId))
                    _hierarchyTreePropertyChangesBacklog[treeNetworkId] = new Dictionary<int, Dictionary<uint, byte[]>>()
                    {
                        {propertyTypeIndex, new Dictionary<uint, byte[]>()}
                    };

                _hierarchyTreePropertyChangesBacklog[treeNetworkId][propertyTypeIndex][elementNetworkID] =
                    changedPropertyValue;

                // Switches the retry coroutine on in the same way as the batch overload.
                ApplyBacklogIsActive = true;
            }
        }

        /// <summary>
        /// Retries the backlog on the main thread. Each pass walks trees, property indices and
        /// elements, applies each value whose tree and element now resolve, and notes it for
        /// removal; anything still unresolved stays for a later pass. The loop keeps running while
        /// a pass applies something and ends after a pass that applies nothing.
        /// </summary>
        private IEnumerator ApplyBacklogCoroutine()
        {
            // Applied entries are collected here and removed only at the end of the pass, after
            // the whole walk.
            var backlogEntriesToRemove =
                new Dictionary<uint, Dictionary<int, HashSet<uint>>>();

            while (ApplyBacklogIsActive)
            {
                lock (_lock)
                {
                    var appliedChanges = false;

                    // Keys are copied with ToList because the lock is released at each yield and
                    // other callers may add or remove entries meanwhile; later lookups use
                    // TryGetValue for the same reason.
                    foreach (var treeNetworkId in _hierarchyTreePropertyChangesBacklog.Keys.ToList())
                    {
                        //FPS TIMER
                        if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                        {
                            // When the frame budget is used up, the lock is released for the yield
                            // so others can reach the dictionaries, and taken again before the
                            // walk continues.
                            Monitor.Exit(_lock);
                            yield return null;
                            Monitor.Enter(_lock);
                        }

                        GameObject hierarchyRef;
                        HierarchyTree requestedTree;
                        
                        var wasIdReceived =
                            _multiUserService.TryGetReferenceById(treeNetworkId, out hierarchyRef);

                        // Trees without a reference or recorded tree stay in the backlog for a
                        // later pass.
                        if (!wasIdReceived || !_allCreatedHierarchyTrees.TryGetValue(hierarchyRef, out requestedTree))
                            continue;

                        if (!_hierarchyTreePropertyChangesBacklog.TryGetValue(treeNetworkId, out var treeBacklog))
                            continue;

                        foreach (var propertyTypeIndex in treeBacklog.Keys.ToList())
                        {
                            //FPS TIMER
                            if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                            {
                                Monitor.Exit(_lock);
                                yield return null;
                                Monitor.Enter(_lock);
                            }

                            // Indices this peer does not synchronize are skipped, but their values
                            // stay stored.
                            if (_synchronizedPropertyTypes.Length <= propertyTypeIndex)
                                continue;

                            var propertyType = _synchronizedPropertyTypes[propertyTypeIndex];

                            if (!treeBacklog.TryGetValue(propertyTypeIndex, out var treePropertyBacklog))
                                continue;

                            foreach (var elementNetworkId in treePropertyBacklog.Keys.ToList())
                            {
                                //FPS TIMER
                                if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed())
                                {
                                    Monitor.Exit(_lock);
                                    yield return null;
                                    Monitor.Enter(_lock);
                                }

                                if (!treePropertyBacklog.TryGetValue(elementNetworkId, out var backlogValue))
                                    continue;

                                GameObject elementObject;
                                var wasFound =
                                    _multiUserService.TryGetReferenceById(elementNetworkId,
                                        out elementObject);

                                if (!wasFound)
                                    continue;

                                var treeElement = requestedTree.GetHierarchyNode(elementObject.transform);

                                if (treeElement == null)
                                    continue;

                                IHierarchyElementProperty property;

                                if (!treeElement.Properties.TryGetValue(propertyType, out property))
                                    continue;

                                // Each applied value is recorded by tree, index and element so
                                // that exactly these entries are removed after the walk.
                                property.SetValueFromBytes(_serializationProvider, backlogValue, false);

                                if (!backlogEntriesToRemove.ContainsKey(treeNetworkId))
                                    backlogEntriesToRemove[treeNetworkId] =
                                        new Dictionary<int, HashSet<uint>>();

                                if (!backlogEntriesToRemove[treeNetworkId].ContainsKey(propertyTypeIndex))
                                    backlogEntriesToRemove[treeNetworkId][propertyTypeIndex] =
                                        new HashSet<uint>();

                                backlogEntriesToRemove[treeNetworkId][propertyTypeIndex].Add(
                                    elementNetworkId);

                                appliedChanges = true;
                            }

                            // Raised once per stored property index of a resolved tree, even when
                            // none of its elements were applied in this pass.
                            RemoteHierarchyElementPropertyUpdateApplied?.Invoke(propertyType,true);
                        }

                    }

                    // Removes only the applied element entries; emptied property maps and tree
                    // entries are kept.
                    foreach (var treeNetworkId in backlogEntriesToRemove.Keys)
                    {
                        var treeBacklog =
                            backlogEntriesToRemove[treeNetworkId];

                        foreach (var propertyTypeIndex in treeBacklog.Keys)
                        foreach (var elementNetworkId in treeBacklog[propertyTypeIndex])
                            if (_hierarchyTreePropertyChangesBacklog.TryGetValue(treeNetworkId, out var liveTreeBacklog) &&
                                liveTreeBacklog.TryGetValue(propertyTypeIndex, out var livePropertyBacklog))
                                livePropertyBacklog.Remove(elementNetworkId);
                    }

                    backlogEntriesToRemove.Clear();
                    // With appliedChanges false the loop ends; a value added after that restarts
                    // the coroutine, because the flag goes from false to true again.
                    ApplyBacklogIsActive = appliedChanges;
                    
                }
            }
        }

        /// <summary>
        /// Looks up the tree recorded for a root GameObject; returns false when that root's tree
        /// was never reported or has been destroyed.
        /// </summary>
        public bool TryGetHierarchyTree(GameObject treeReference,out HierarchyTree value)
        {
            return _allCreatedHierarchyTrees.TryGetValue(treeReference, out value);
        }
        #endregion
    }
}
