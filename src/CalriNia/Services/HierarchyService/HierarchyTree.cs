using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using JetBrains.Annotations;
using UtilityBox;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    ///     Represents a hierarchy tree
    /// </summary>
    public class HierarchyTree
    {
        #region Variables and Managers

        /// <summary>
        ///     Maps a unity transform node to hierarchy node
        /// </summary>
        private Dictionary<Transform, HierarchyTreeElement> _modelToHierarchyTreeMap;

        /// <summary>
        ///     Initialization state queue
        /// </summary>
        private readonly Queue<InitializationStatus> _initializationStatus = new Queue<InitializationStatus>();

        /// <summary>
        ///     Maps hierarchy node elements to their collapse state
        /// </summary>
        /// <remarks>Ensures that a child hierarchy node knows
        /// its state is collapsed when its parents are collapsed.
        /// This doesn't change the state of the node's collapsed property</remarks>
        private readonly Dictionary<HierarchyTreeElement, bool> _collapsedStateOfTreeElements = new Dictionary<HierarchyTreeElement, bool>();

        /// <summary>
        ///     The hierarchy elements of this tree
        /// </summary>
        private List<HierarchyTreeElement> _hierarchyNodes;

        /// <summary>
        ///     List of model nodes
        /// </summary>
        public List<Transform> ModelNodes => _modelToHierarchyTreeMap.Keys.ToList();

        /// <summary>
        ///     The root transforms
        /// </summary>
        private readonly List<HierarchyTreeElement> _roots = new List<HierarchyTreeElement>();

        /// <summary>
        ///     Represents the property container, a helper class that enables
        ///     a single point of interaction between hierarchy tree
        ///     and its properties.
        /// </summary>
        private readonly PropertyContainer<Transform> _propertyContainer;

        /// <summary>
        ///     Stopwatch that is used to track time spent on various stages
        /// </summary>
        private readonly Stopwatch _buildWatch = new Stopwatch();

        /// <summary>
        ///     Time elapsed at last measurement
        /// </summary>
        private int _buildElapsedTime;

        /// <summary>
        ///     Name of the tree
        /// </summary>
        private string _name;

        #endregion Variables and Managers


        /// <summary>
        ///     Property that is initilized when hierarchy tree is finished its initialization process
        /// </summary>
        public bool IsInitialized { get; private set; }

        /// <summary>
        ///     Represents an event callback for when the tree finishes initialization
        /// </summary>
        public event EventHandler<BaseTreeEventArgs> OnInitialized;

        /// <summary>
        ///     Represents an event callback for when tree creation is finished
        /// </summary>
        public event EventHandler<BaseTreeEventArgs> OnCreated;

        /// <summary>
        ///     Represents an event callback for when tree creation and initialization are finished
        /// </summary>
        public event EventHandler<BaseTreeEventArgs> OnTreeReady;

        /// <summary>
        ///     Represents an event callback for when tree is about to be destroyed
        /// </summary>
        public event Action<BaseTreeEventArgs> OnBeforeTreeDestroy;

        /// <summary>
        ///     Represents an event callback for when tree destruction is finished
        /// </summary>
        public event EventHandler<BaseTreeEventArgs> OnDestroyed;

        /// <summary>
        /// Exposes the live dictionary, not a copy. Callers that edit it must call
        /// UpdateHierarchyNodeList afterwards. AddNodeMappingAtIndex swaps in a new instance, so a
        /// reference taken before that call no longer sees the tree's entries.
        /// </summary>
        internal Dictionary<Transform, HierarchyTreeElement> NodeMap => _modelToHierarchyTreeMap;
        /// <summary>
        /// Null until UpdateHierarchyNodeList first runs. It is a snapshot of the map, so name and
        /// guid lookups miss entries added to the map since the last refresh.
        /// </summary>
        public List<HierarchyTreeElement> HierarchyNodes => _hierarchyNodes;
        internal PropertyContainer<Transform> PropertyContainer => _propertyContainer;
        /// <summary>
        /// Holds the state set by collapse propagation, which is separate from each element's own
        /// IsCollapsed flag.
        /// </summary>
        public Dictionary<HierarchyTreeElement, bool> CollapsedElements => _collapsedStateOfTreeElements;
        public List<HierarchyTreeElement> Roots => _roots;
        /// <summary>
        /// The default only matters until a builder sets the type at the start of CreateTree.
        /// </summary>
        public HierarchyTreeType HierarchyTreeType = HierarchyTreeType.SpaceModel;

        /// <summary>
        ///     Tree name
        /// </summary>
        public string Name
        {
            get
            {
                // The first non-empty name is cached, so a later change of roots or of the root's
                // name doesn't change it.
                if (!string.IsNullOrEmpty(_name)) return _name;
                // With no roots and nothing cached this returns null, and so does ToString.
                if (_roots.Count == 0) return _name;

                var root = _roots[0];
                if (root.ModelNode != null)
                    _name = root.ModelNode.name;

                return _name;
            }
        }

        #region Tree Functions

        public HierarchyTree()
        {
            // Started is queued here so that the first UpdateTree call after nodes exist starts
            // the stopwatch.
            _initializationStatus.Enqueue(InitializationStatus.Started);
            _propertyContainer = new PropertyContainer<Transform>();
            _modelToHierarchyTreeMap = new Dictionary<Transform, HierarchyTreeElement>();
        }

        /// <summary>
        ///     Updates hierarchy node list from a map
        /// </summary>
        public void UpdateHierarchyNodeList()
        {
            // The list follows the map's enumeration order. AddNodeMappingAtIndex uses this to
            // place inserted nodes right after a chosen entry.
            _hierarchyNodes = _modelToHierarchyTreeMap.Values.ToList();
        }

        /// <summary>
        ///     Adds default root transform to the tree
        /// </summary>
        /// <param name="hierarchyNode"></param>
        internal void AddRootNode(HierarchyTreeElement hierarchyNode) => _roots.Add(hierarchyNode);

        /// <summary>
        ///     Adds a new mapping to node hierarchy map
        /// </summary>
        internal void AddNodeMapping([NotNull] Transform modelNode, [NotNull] HierarchyTreeElement treeElement)
        {
            // A duplicate model node replaces the existing element, so the last mapping wins and
            // the count is unchanged.
            if (_modelToHierarchyTreeMap.ContainsKey(modelNode))
            {
                _modelToHierarchyTreeMap[modelNode] = treeElement;
                return;
            }

            _modelToHierarchyTreeMap.Add(modelNode, treeElement);
        }

        /// <summary>
        ///     Adds a new add node mapping at given index
        /// </summary>
        internal void AddNodeMappingAtIndex(List<Transform> modelNodes, List<HierarchyTreeElement> treeElements, int index)
        {
            // The map is rebuilt in three runs (entries before index, the new ones, then the rest)
            // so that enumeration lists the new nodes at position index. For example, A,B,C with
            // index 2 and new X,Y gives A,B,X,Y,C. An index of 0 or less puts them first, and an
            // index of Count or more appends them.
            var keysCount = _modelToHierarchyTreeMap.Count;

            var firstPartDict = new Dictionary<Transform, HierarchyTreeElement>();
            var lastPartDict = new Dictionary<Transform, HierarchyTreeElement>();
            for (int i = 0; i < keysCount; i++)
            {
                var keyValueTuple = _modelToHierarchyTreeMap.ElementAt(i);
                if (i >= index)
                {
                    lastPartDict.Add(keyValueTuple.Key, keyValueTuple.Value);
                }
                else
                {
                    firstPartDict.Add(keyValueTuple.Key, keyValueTuple.Value);
                }
            }

            var retVal = new Dictionary<Transform, HierarchyTreeElement>();
            retVal.AddRange(firstPartDict);

            for (int i = 0; i < modelNodes.Count; i++)
            {
                var node = modelNodes[i];
                var treeElement = treeElements[i];
                // Throws if a new node is already in the map or repeats in modelNodes.
                // treeElements must be at least as long as modelNodes.
                retVal.Add(node, treeElement);
            }

            retVal.AddRange(lastPartDict);

            // Replaces the instance rather than editing it, so earlier NodeMap references keep the
            // old contents.
            _modelToHierarchyTreeMap = retVal;
        }

        /// <summary>
        ///     Gets the corresponding hierarchy node by model node
        /// </summary>
        /// <param name="modelNode">Transform instance to fetch the corresponding node</param>
        /// <returns>instance of <see cref="HierarchyTreeElement" /> if found</returns>
        [CanBeNull]
        public HierarchyTreeElement GetHierarchyNode(Transform modelNode)
        {
            // A null transform makes the dictionary throw instead of returning null.
            if (_modelToHierarchyTreeMap.TryGetValue(modelNode, out var result))
                return result;

            return null;
        }

        /// <summary>
        ///     Gets a hierarchy node by its name
        /// </summary>
        /// <param name="name">Node name</param>
        /// <returns>instance of <see cref="HierarchyTreeElement" /> if found</returns>
        [CanBeNull]
        public HierarchyTreeElement GetHierarchyNodeByName(string name)
        {
            // Needs UpdateHierarchyNodeList to have run. When names repeat, the first match in
            // list order wins.
            return _hierarchyNodes.FirstOrDefault(i => i.ModelNode.name == name);
        }

        /// <summary>
        ///     Gets the hierarchy node by guid
        /// </summary>
        /// <param name="id">guid of the hierarchy node</param>
        /// <param name="hierarchyNode">an out parameter of hierarchy node</param>
        /// <returns>true if there is a node with that guid</returns>
        public bool TryGetHierarchyNodeByHierarchyIdentifier(Guid id, out HierarchyTreeElement hierarchyNode)
        {
            // Linear scan of the snapshot list, where the first match wins.
            hierarchyNode = _hierarchyNodes.FirstOrDefault(i => i.HierarchyTreeElementIdentifier == id);
            return hierarchyNode != null;
        }

        /// <summary>
        ///     Updates the status of <see cref="HierarchyTree" />'s initialization
        /// </summary>
        internal void UpdateStatus(InitializationStatus newStatus) => _initializationStatus.Enqueue(newStatus);

        /// <summary>
        ///     Updates the collapsed state of an element by its parents
        /// </summary>
        /// <param name="element">hierarchy node</param>
        /// <param name="isCollapsed">current state of hierarchy</param>
        /// <param name="isParent">true if parent is referencing this list</param>
        /// <remarks>
        ///     This function <see cref="UpdateCollapsedByParent" /> only changes the
        ///     hierarchy state, it does not change the collapsed property of
        ///     the <see cref="HierarchyTreeElement" /> to prevent unexpected behaviour when viewer returns
        /// </remarks>
        private void UpdateCollapsedByParent(HierarchyTreeElement element, bool isCollapsed, bool isParent)
        {
            // The toggled element itself (isParent true) keeps its own entry, and only its
            // descendants are written.
            if (!isParent)
                _collapsedStateOfTreeElements[element] = isCollapsed;

            // Parsed as (IsCollapsed && !isParent) || no children. A descendant that is itself
            // collapsed is written, but its own subtree is left untouched.
            if (element.IsCollapsed && !isParent || element.ChildCount == 0) return;

            foreach (var child in element.ModelChildren)
            {
                // Every model child must be mapped, or the indexer throws KeyNotFoundException.
                var childElement = _modelToHierarchyTreeMap[child];
                UpdateCollapsedByParent(childElement, isCollapsed, false);
            }
        }

        /// <summary>
        ///     Update the tree's elements collapsed state from
        ///     a <see cref="HierarchyTreeElement" />
        /// </summary>
        internal void TreeElement_Collapsed(object sender, CollapseEventArgs args) => UpdateCollapsedByParent(args.Element, args.Result, true);


        /// <summary>
        ///     Updates the hierarchy tree
        /// </summary>
        public void UpdateTree()
        {
            // Nothing runs until the builder has filled the node list, so status processing can't
            // start on an empty tree.
            if (_hierarchyNodes == null || _hierarchyNodes.Count == 0) return;
            // Each call handles exactly one queued status. Properties are updated only once the
            // queue is empty, which is after Ready has been handled.
            if (_initializationStatus.Count > 0)
                UpdateTreeBuildStatus();
            else
                _propertyContainer.UpdateContainer(this);

        }

        /// <summary>
        ///     Updates the hierarchy tree's build status
        /// </summary>
        private void UpdateTreeBuildStatus()
        {
            // Order is Started (queued by the constructor), then Creating and Initializing (queued
            // by the builder), then Finished and Ready, which are queued here. Each build event
            // therefore fires on a separate UpdateTree call.
            switch (_initializationStatus.Dequeue())
            {
                case InitializationStatus.Started:
                    _buildWatch.Restart();
                                                            CalnoDex.DebugLog("Tree State Started",this);
                    break;
                case InitializationStatus.Creating:
                    // Measures the time since the previous status was handled, which is the
                    // duration of that stage.
                    _buildElapsedTime = _buildWatch.Elapsed.Milliseconds;
                    _buildWatch.Restart();
                                                            CalnoDex.DebugLog($"Tree State Creating. Time elapsed: {_buildElapsedTime} ms",this);
                    OnTreeCreated();
                    break;
                case InitializationStatus.Initializing:
                    _buildElapsedTime = _buildWatch.Elapsed.Milliseconds;
                    _buildWatch.Restart();
                                                            CalnoDex.DebugLog($"Tree State Initializing. Time elapsed: {_buildElapsedTime}",this);
                    OnTreeInitialized();
                    // Set after the OnInitialized handlers run, so those handlers still see false.
                    IsInitialized = true;
                    _initializationStatus.Enqueue(InitializationStatus.Finished);
                    break;
                case InitializationStatus.Finished:
                    _buildElapsedTime = _buildWatch.Elapsed.Milliseconds;
                    _buildWatch.Restart();
                                                            CalnoDex.DebugLog($"Tree State Finished. Time elapsed: {_buildElapsedTime}",this);
                    OnTreeFinished();
                    _initializationStatus.Enqueue(InitializationStatus.Ready);
                    break;
                case InitializationStatus.Ready:
                    _buildElapsedTime = _buildWatch.Elapsed.Milliseconds;
                    // Reset stops the watch for good at Ready, where Restart would keep it
                    // running.
                    _buildWatch.Reset();
                                                            CalnoDex.DebugLog($"Tree State Ready. Time elapsed: {_buildElapsedTime}",this);
                    break;
            }
        }

        private void OnTreeCreated()
        {
            // With no subscribers nothing is raised. An exception from a handler is logged and not
            // rethrown, so the status sequence continues. The remaining handlers of that event are
            // skipped after a throwing one.
            if (OnCreated == null) return;

            // Args carry the live roots list, not a copy.
            var args = new BaseTreeEventArgs(this, _roots);

            try
            {
                OnCreated.Invoke(this, args);
            }
            catch (System.Exception e)
            {
                WriteErrorMessage(nameof(OnCreated), args, e);
            }
        }

        private void OnTreeInitialized()
        {
            if (OnInitialized == null) return;
            var args = new BaseTreeEventArgs(this, _roots);

            try
            {
                OnInitialized.Invoke(this, args);
            }
            catch (System.Exception e)
            {
                WriteErrorMessage(nameof(OnInitialized), args, e);
            }
        }

        private void OnTreeFinished()
        {
                                        CalnoDex.DebugLog("TreeFinished", this);
            if (OnTreeReady == null) return;

            var args = new BaseTreeEventArgs(this, _roots);
            try
            {
                OnTreeReady.Invoke(this, args);
            }
            catch (System.Exception e)
            {
                WriteErrorMessage("OnFinished", args, e);
            }
        }

        private void OnBeforeTreeDestroyed()
        {
            if (OnBeforeTreeDestroy == null || _roots == null) return;

            var args = new BaseTreeEventArgs(this, _roots);
            try
            {
                OnBeforeTreeDestroy.Invoke(args);
            }
            catch (System.Exception e)
            {
                WriteErrorMessage(nameof(OnBeforeTreeDestroyed), args, e);
            }
        }

        private void OnTreeDestroyed()
        {
            if (OnDestroyed == null) return;

            // _roots was already cleared in Destroy, so handlers receive an empty Roots list.
            var args = new BaseTreeEventArgs(this, _roots);
            try
            {
                OnDestroyed.Invoke(this, args);
            }
            catch (System.Exception e)
            {
                WriteErrorMessage(nameof(OnTreeDestroyed), args, e);
            }
        }

        private static void WriteErrorMessage(string handler, BaseTreeEventArgs args, System.Exception e)
        {
            var sb = new StringBuilder();
            // The tree is identified by its first root's text when roots exist. Only e.Message is
            // logged, without the stack trace.
            if (args != null && args.Roots != null && args.Roots.Count > 0)
            {
                sb.AppendLine($"Tree: ");
                sb.AppendLine(args.Roots[0].ToString());
            }
            else
            {
                sb.AppendLine("args or roots zero");
                if (args != null)
                {
                    sb.AppendLine($"tree: {args.HierarchyTree}");
                }
                else
                {
                    sb.AppendLine("args were zero");
                }
            }

            sb.AppendLine($"Action: {handler}");
            sb.AppendLine("Error message: ");
            sb.AppendLine(e.Message);
            UnityEngine.Debug.LogError(sb.ToString());
        }

        /// <summary>
        ///     Registers to hierarchy tree's properties
        /// </summary>
        public void RegisterProperty<TProperty>(Action<object, PropertyMultipleEventArgs> callback)
            where TProperty : IHierarchyElementProperty
        {
            _propertyContainer.Register<TProperty>(callback);
        }

        /// <summary>
        ///     Unregisters from hierarchy tree's properties
        /// </summary>
        public void UnregisterProperty<TProperty>(Action<object, PropertyMultipleEventArgs> callback)
            where TProperty : IHierarchyElementProperty
        {
            _propertyContainer.Unregister<TProperty>(callback);
        }

        /// <summary>
        ///     Destroys the tree
        /// </summary>
        public void Destroy()
        {
            // Requires the node list to exist, since a null _hierarchyNodes makes the loop below
            // throw.
            CalnoDex.DebugLog("Destroying hierarchy tree",this);
            _buildWatch.Restart();
            _buildElapsedTime = 0;
            // Raised before anything is cleared, so handlers still see every node and root.
            OnBeforeTreeDestroyed();

            // Only elements in the snapshot list are destroyed. A mapping added without
            // UpdateHierarchyNodeList is cleared but not destroyed.
            foreach (var node in _hierarchyNodes) node.Destroy();
            _modelToHierarchyTreeMap.Clear();
            _hierarchyNodes.Clear();
            _collapsedStateOfTreeElements.Clear();
            _roots.Clear();
            _propertyContainer.Destroy();

            OnTreeDestroyed();
        }

        #endregion Tree Functions

        public override string ToString() => Name;
    }
}
