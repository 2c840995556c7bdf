/*
 * Keeps the hierarchy trees of a Unity scene: one space root tree and a list of model trees, each
 * built from a Transform by HierarchyTreeBuilder. CreateTreeFromTransform builds a tree,
 * subscribes to its lifecycle events and stores it as SpaceRootTree or in _allModelTrees. Those
 * lifecycle events are passed on to callbacks registered per HierarchyStatus. Model trees are
 * attached to or detached from the space root, and _allModelInSpace records which ones are
 * attached. Element and model edits raise SpaceRootTreeUpdated. Adding an element or attaching a
 * model waits until the space root exists and is initialized, so callers may start before it is
 * built.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Core.Application;
using System.Linq;
using Unity.Profiling;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    /// Can only be used and created once we're Zenject-bound
    /// </summary>
    public class CalriNiaHierarchyService : BaseVeldeLinService, IHierarchyService
    {
        /// <summary>
        /// Called, when the tree has been updated.
        /// </summary>
        public event Action<HierarchyTree> SpaceRootTreeUpdated;

        /// <summary>
        /// Profile with elements set to build the tree. 
        /// </summary>
        public IHierarchyTreeProfile DefaultHierarchyProfile => _hierarchyServiceProfile.DefaultProfile;
        
        /// <summary>
        /// Profile with elements set to build the tree. 
        /// </summary>
        public IHierarchyTreeProfile ToolsHierarchyTreeProfile => _hierarchyServiceProfile.ToolsHierarchyTreeProfile;

        /// <summary>
        /// Collection of all models, which not implement into space.
        /// </summary>
        public IReadOnlyList<HierarchyTree> AllModelTrees => _allModelTrees;

        /// <summary>
        /// All models currently in space.
        /// </summary>
        public IReadOnlyList<HierarchyTree> AllModelInSpace => _allModelInSpace;

        /// <summary>
        /// The main core tree in space.
        /// </summary>
        public HierarchyTree SpaceRootTree { get; private set; }

        /// <summary>
        /// Set by the constructor that takes a configuration or by Initialize; both profile
        /// properties read it. After the empty constructor it stays null until Initialize runs, and
        /// reading DefaultHierarchyProfile before then throws NullReferenceException.
        /// </summary>
        private CalriNiaHierarchyServiceConfiguration _hierarchyServiceProfile;
        
        /// <summary>
        /// Holds the callbacks per HierarchyStatus; Register, Unregister and InvokeTreeEvent all go
        /// through this one instance.
        /// </summary>
        private readonly TreeEventContainer _treeEventContainer = new TreeEventContainer();

        /// <summary>
        /// Every tree built with isSpaceRoot false lands here and stays, whether attached to the
        /// space or not. Only DeleteTree removes it.
        /// </summary>
        private readonly List<HierarchyTree> _allModelTrees = new List<HierarchyTree>();
        /// <summary>
        /// Subset of model trees currently attached under the space root. AddModelAsync appends and
        /// RemoveModelTreeFromSpace removes the first match, so attaching the same tree twice
        /// leaves one entry after one removal.
        /// </summary>
        private readonly List<HierarchyTree> _allModelInSpace = new List<HierarchyTree>();

        /// <summary>
        /// Leaves the configuration unset; Initialize must be called before the profiles or base
        /// setup are used.
        /// </summary>
        public CalriNiaHierarchyService()
        {
            //Empty constructor for Zenject
        }
        
        public CalriNiaHierarchyService(CalriNiaHierarchyServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            _hierarchyServiceProfile = configurationProfile;
        }
        
        public void Initialize(
            BaseCalriNiaHierarchyServiceConfiguration hierarchyServiceConfig,
            Type hierarchyServiceInterface)
        {
            // The `as` cast yields null for any other configuration subclass, leaving both profile
            // properties unusable, while the base is still initialized with the given object.
            _hierarchyServiceProfile = hierarchyServiceConfig as CalriNiaHierarchyServiceConfiguration;
            InitializeProfile(hierarchyServiceConfig, hierarchyServiceInterface);
        }
        
        public void Register(HierarchyStatus status, Action<BaseTreeEventArgs> action)
        {
            _treeEventContainer.Register(status, action);
        }

        public void Unregister(HierarchyStatus status, Action<BaseTreeEventArgs> action)
        {
            _treeEventContainer.Unregister(status, action);
        }

        private void InvokeTreeEvent(HierarchyStatus status, BaseTreeEventArgs treeEventArgs)
        {
            // An exception thrown by a registered callback is caught and logged through
            // WriteErrorMessage, so it does not reach the tree that raised the lifecycle event.
            try
            {
                if (_treeEventContainer != null)
                {
                    _treeEventContainer.InvokeTreeEvents(status, treeEventArgs);
                }
                else
                {
                    CalnoDex.DebugLog($"Failed invoking tree event: {status}");
                }
            } catch (Exception e)
            {
                WriteErrorMessage(status, treeEventArgs, _treeEventContainer, e);
            }
        }
        // Public functions
        #region Hierarchy Tree System Stuff Public Functions

        /// <summary>
        /// Collect all elements from all trees into one list.
        /// </summary>
        /// <returns>All Elements</returns>
        public List<HierarchyTreeElement> GetAllElementsFromAllTrees()
        {
            // Only model trees are gathered; SpaceRootTree's nodes are not included.
            var allCreatedHierarchyTrees = GetCreatedTreesByType();
            var allElements = new List<HierarchyTreeElement>();

            foreach (var hierarchyTree in allCreatedHierarchyTrees)
            {
                var tempList = hierarchyTree.HierarchyNodes;
                // Elements are appended tree by tree in _allModelTrees order; for example, trees
                // with 3 and 5 nodes give one list of 8 elements.
                allElements.AddRange(tempList);
            }

            return allElements;
        }

        private List<HierarchyTree> GetCreatedTreesByType()
        {
            // Returns a fresh copy of _allModelTrees with null entries dropped; there is no
            // filtering by tree type.
            var collectedTrees = new List<HierarchyTree>();
            foreach (var curTree in _allModelTrees)
            {
                if (curTree != null) collectedTrees.Add(curTree);
            }

            return collectedTrees;
        }
        
        /// <summary>
        /// Creates a new hierarchy for the given game object.
        /// </summary>
        /// <param name="root"></param>
        /// <param name="isSpaceRoot"></param>
        /// <param name="profile"></param>
        public async UniTask CreateTreeFromTransform(Transform root, bool isSpaceRoot, IHierarchyTreeProfile profile = null)
        {
            if (profile == null)
            {
                profile = DefaultHierarchyProfile;
            }
            var treeBuilder = new HierarchyTreeBuilder(profile);
            // The flag decides both the tree type given to the builder and where the finished tree
            // is stored below.
            var treeType = isSpaceRoot ? HierarchyTreeType.CalriNiaSpace : HierarchyTreeType.SpaceModel;
            
            await treeBuilder.CreateTree(root, treeType);

            var newTree = treeBuilder.Tree;
            // Handlers are attached only after CreateTree has finished. Each handler detaches
            // itself after its first call.
            newTree.OnInitialized += Tree_Initialized;
            newTree.OnCreated += Tree_Created;
            newTree.OnTreeReady += Tree_TreeReady;
            newTree.OnBeforeTreeDestroy += Tree_BeforeDestroyed;
            newTree.OnDestroyed += Tree_Destroyed;

            // A second space-root tree simply replaces SpaceRootTree: the previous one is neither
            // destroyed nor added to any list, and SpaceRootTreeUpdated is not raised here.
            if (treeType == HierarchyTreeType.CalriNiaSpace)
            {
                SpaceRootTree = newTree;
                return;
            }

            _allModelTrees.Add(newTree);
        }

        private void OnSpaceRootTreeUpdated()
        {
            SpaceRootTreeUpdated?.Invoke(SpaceRootTree);
        }

        /// <summary>
        /// Adds a new child element to the tree.
        /// </summary>
        /// <param name="currentTransform"></param>
        /// <param name="parentTransform"></param>
        /// <param name="treeElementType"></param>
        /// <param name="hierarchyTree"></param>
        public async UniTask AddTreeElement(Transform currentTransform, Transform parentTransform, HierarchyTreeElementType treeElementType, HierarchyTree hierarchyTree = null)
        {
            // Unless the space root exists and is initialized, this polls through
            // UniTask.WaitUntil until it is. The wait applies even when an explicit hierarchyTree
            // is passed.
            if (SpaceRootTree == null || SpaceRootTree != null && SpaceRootTree.IsInitialized == false)
            {
                await UniTask.WaitUntil(() => SpaceRootTree != null && SpaceRootTree.IsInitialized);
            }

            if (hierarchyTree == null)
            {
                hierarchyTree = SpaceRootTree;
            }
            // Element edits use the tools profile, while whole-model attach and detach use the
            // default profile.
            var treeBuilder = new HierarchyTreeBuilder(ToolsHierarchyTreeProfile);
            treeBuilder.AddHierarchyElement(currentTransform, parentTransform, hierarchyTree, treeElementType);
            // Raised even when the element went into a tree other than the space root.
            OnSpaceRootTreeUpdated();
        }

        /// <summary>
        /// Deletes element from tree.
        /// </summary>
        /// <param name="objectName"></param>
        /// <param name="parentTransform"></param>
        public void DeleteTreeElement(string objectName, Transform parentTransform, HierarchyTree hierarchyTree = null)
        {
            // No waiting here. With no tree passed and SpaceRootTree still null, the lookup below
            // throws NullReferenceException.
            if (hierarchyTree == null)
            {
                hierarchyTree = SpaceRootTree;
            }
            var treeBuilder = new HierarchyTreeBuilder(ToolsHierarchyTreeProfile);
            var removedTool = hierarchyTree.GetHierarchyNodeByName(objectName);
            // An unknown name leaves the tree unchanged and raises no update event.
            if (removedTool == null)
            {
                return;
            }

            treeBuilder.DeleteTreeElement(removedTool, hierarchyTree, parentTransform);

            OnSpaceRootTreeUpdated();
        }

        /// <summary>
        /// Add tree to space root tree.
        /// </summary>
        /// <param name="tree"></param>
        public void AddModelTreeToSpace(HierarchyTree tree)
        {
            // The task is not awaited, so this returns at once and the attach happens later once
            // the space root is ready. Completion and exceptions are not visible to the caller.
            AddModelAsync(tree);
        }

        private async UniTask AddModelAsync(HierarchyTree tree)
        {
            await UniTask.WaitUntil(() => SpaceRootTree != null && SpaceRootTree.IsInitialized);
            var treeBuilder = new HierarchyTreeBuilder(DefaultHierarchyProfile);
            treeBuilder.AddSubHierarchyTree(tree, SpaceRootTree);
            // The tree is recorded as in-space only after the builder has attached it, and
            // listeners are notified last, so they see both changes.
            _allModelInSpace.Add(tree);
            OnSpaceRootTreeUpdated();
        }

        /// <summary>
        /// Remove model tree from hierarchy, but do not destroy it.
        /// </summary>
        /// <param name="tree"></param>
        public void RemoveModelTreeFromSpace(HierarchyTree tree)
        {
            // Runs synchronously against the current SpaceRootTree, with no wait for
            // initialization.
            CalnoDex.DebugLog("Removing tree from space", this);
            var treeBuilder = new HierarchyTreeBuilder(DefaultHierarchyProfile);
            treeBuilder.DeleteSubHierarchyTree(tree, SpaceRootTree);
            _allModelInSpace.Remove(tree);
            OnSpaceRootTreeUpdated();
        }
        /// <summary>
        /// Each lifecycle handler unsubscribes itself from the tree carried in args, so a tree
        /// forwards each event kind at most once, provided args names that tree.
        /// </summary>
        private void Tree_TreeReady(object sender, BaseTreeEventArgs args)
        {
            CalnoDex.DebugLog("Tree ready.", this);
            if(args?.HierarchyTree != null)
            {
                args.HierarchyTree.OnTreeReady -= Tree_TreeReady;
            }

            InvokeTreeEvent(HierarchyStatus.Ready, args);
        }
        private void Tree_Initialized(object sender, BaseTreeEventArgs args)
        {
            CalnoDex.DebugLog("Tree initialized.", this);
            if (args?.HierarchyTree != null)
            {
                args.HierarchyTree.OnInitialized -= Tree_Initialized;
            }
            InvokeTreeEvent(HierarchyStatus.Initialized, args);
        }

        /// <summary>
        /// Unlike the other handlers, this one expects non-null args with a tree and dereferences
        /// them without a check.
        /// </summary>
        private void Tree_Created(object sender, BaseTreeEventArgs args)
        {
            args.HierarchyTree.OnCreated -= Tree_Created;
            CalnoDex.DebugLog("Tree created.", this);
            InvokeTreeEvent(HierarchyStatus.Created, args);
        }

        /// <summary>
        /// Takes no sender, so OnBeforeTreeDestroy uses a different delegate shape from the other
        /// four tree events.
        /// </summary>
        private void Tree_BeforeDestroyed(BaseTreeEventArgs args)
        {
            CalnoDex.DebugLog("Tree before destroy.", this);
            if (args?.HierarchyTree != null)
            {
                var tree = args.HierarchyTree;
                if (tree != null) tree.OnBeforeTreeDestroy -= Tree_BeforeDestroyed;
            }
            InvokeTreeEvent(HierarchyStatus.BeforeDestroy, args);
        }

        private void Tree_Destroyed(object sender, BaseTreeEventArgs args)
        {
            CalnoDex.DebugLog("Tree destroyed.", this);
            if (args?.HierarchyTree != null)
            {
                args.HierarchyTree.OnDestroyed -= Tree_Destroyed;
            }
            InvokeTreeEvent(HierarchyStatus.Destroyed, args);
        }
        
        /// <summary>
        /// Should only be called, once there are no references to the tree anymore (no selection, no XRay, no pin, ...).
        /// </summary>
        /// <param name="tree"></param>
        public void DeleteTree(HierarchyTree tree)
        {
            // Order matters: the tree is detached from the space and dropped from the service's
            // lists before Destroy runs.
            CalnoDex.DebugLog("Deleting tree", this);
            if (tree == null)
            {
                CalnoDex.DebugLogWarning("Failed deleting tree. Null.", this);
                return;
            }

            if (_allModelTrees.Contains(tree))
            {
                // Runs even if the tree was never attached, so DeleteSubHierarchyTree is still
                // called and SpaceRootTreeUpdated still fires.
                RemoveModelTreeFromSpace(tree);
                _allModelTrees.Remove(tree);
                tree.Destroy();
                return;
            }

            if (SpaceRootTree == tree)
            {
                // Listeners receive null through SpaceRootTreeUpdated before the old root is
                // destroyed.
                SpaceRootTree = null;
                OnSpaceRootTreeUpdated();
                tree.Destroy();
                return;
            }

            // A tree not held by this service is left untouched apart from this warning.
            CalnoDex.DebugLogWarning("Tree could not be generated.", this);
        }
        #endregion
        
        /// <summary>
        /// Static, so every instance of the service reports under the same profiler sample name.
        /// </summary>
        private static readonly ProfilerMarker ProfilerMarker = new ProfilerMarker("CalriNiaHierarchyService.Update");

        /// <summary>
        /// Update attached models and all trees.
        /// </summary>
        public override void Update()
        {
            using (ProfilerMarker.Auto())
            {
                // Model trees are updated before the space root. Adding to or removing from
                // _allModelTrees during UpdateTree makes the foreach throw
                // InvalidOperationException.
                foreach (var tree in _allModelTrees)
                {
                    tree.UpdateTree();
                }

                if (SpaceRootTree != null)
                {
                    SpaceRootTree.UpdateTree();
                }
            }
        }

        public override void InitializeSelf()
        {
            base.InitializeSelf();
            // Reports initialization as successful right after base setup; tree building is not
            // part of it.
            OnInitializationCompletedSuccessfully();
        }
        
        private void WriteErrorMessage(HierarchyStatus status, BaseTreeEventArgs treeEventArgs,
            TreeEventContainer container, Exception e)
        {
            // Builds one multi-line log entry. Only the first root of the event is printed. A
            // container name appears only when the container's type is nested in another type;
            // otherwise the "Container:" line is followed by nothing.
            var sb = new System.Text.StringBuilder();

            sb.AppendLine("Invoke Failed Exception");
            sb.AppendLine("-- CalriNia Hierarchy Service --");
            if (treeEventArgs != null)
            {
                if (treeEventArgs.Roots != null)
                {
                    if (treeEventArgs.Roots.Count > 0)
                    {
                        sb.AppendLine("Tree: ");
                        sb.AppendLine(treeEventArgs.Roots[0].ToString());
                    }
                }
            }

            sb.AppendLine("Status: ");
            sb.AppendLine(status.ToString());

            sb.AppendLine("Container: ");
            if (container != null)
            {
                var type = container.GetType();
                if (type.DeclaringType != null)
                {
                    sb.AppendLine(type.DeclaringType.FullName);
                }
            }

            sb.AppendLine("Error message: ");
            sb.AppendLine(e.Message);

            CalnoDex.DebugLogError(sb.ToString(), this);
        }
    }
}
