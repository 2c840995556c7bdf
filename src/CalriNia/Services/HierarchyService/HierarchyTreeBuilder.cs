using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using Cysharp.Threading.Tasks;
using Sirenix.Utilities;
using UtilityBox;
using UnityEngine;

namespace CalriNia.Services.HierarchyService
{
    /// <summary>
    ///     A helper class for creating <see cref="HierarchyTree" />s
    /// </summary>
    public class HierarchyTreeBuilder
    {
        /// <summary>
        ///     Dictionary with 2 columns
        ///     First one is the child transform
        ///     and the second one is its parent transform
        /// </summary>
        private Dictionary<Transform, Transform> _childParentDict;

        private readonly IHierarchyTreeProfile _treeProfile;

        /// <summary>
        ///     Accessor property for created hierarchy profile
        /// </summary>
        public HierarchyTree Tree => _tree;

        /// <summary>
        ///     Internal accessor for hierarchy profile properties
        /// </summary>
        private Type[] _profileProperties => _treeProfile?.PropertyTypes;

        /// <summary>
        ///     Internal managed hierarchy tree
        /// </summary>
        private HierarchyTree _tree = new HierarchyTree();

        /// <summary>
        ///     Constructor for hierarchy tree builder
        /// </summary>
        /// <param name="treeProfile">
        ///     A profile that describes a hierarchy tree,
        ///     see <see cref="IHierarchyTreeProfile" />
        /// </param>
        public HierarchyTreeBuilder(IHierarchyTreeProfile treeProfile)
        {
            _treeProfile = treeProfile;
        }

        /// <summary>
        ///     Method that creates a hierarchy tree from a root transform
        /// </summary>
        /// <param name="root">Tree root</param>
        /// <param name="hierarchyTreeType">Type of the tree which represents the area it residues</param>
        /// <returns>Awaitable task</returns>
        public async UniTask CreateTree(Transform root, HierarchyTreeType hierarchyTreeType)
        {
            CalnoDex.DebugLog("Creating hierarchy tree...", this);
            _tree.HierarchyTreeType = hierarchyTreeType;
            // Passing true includes inactive objects. The result also contains root itself.
            var transforms = root.GetComponentsInChildren<Transform>(true);
            // Filtering happens before parents are assigned, so only kept transforms get elements.
            FilterTransforms(ref transforms, hierarchyTreeType);
            _childParentDict = AssignParents(root, transforms);

            if (_treeProfile == null)
                                            CalnoDex.DebugLogWarning("Tree generated without profile, if it's not intended, please set a profile", this);

            // Failures are logged inside, so this await completes normally even if the build
            // stopped partway.
            await StartTreeElementCreation();
        }

        /// <summary>
        ///     Filters transform array for different tree types
        /// </summary>
        /// <param name="transforms">Children of tree root</param>
        /// <param name="treeType">Hierarchy tree type</param>
        private static void FilterTransforms(ref Transform[] transforms, HierarchyTreeType treeType)
        {
            switch (treeType)
            {
                case HierarchyTreeType.Space:
                    // Space trees keep only transforms tagged SpaceRoots, and root is kept only if
                    // it carries that tag too.
                    transforms = transforms.Where(child => child.gameObject.CompareTag("SpaceRoots")).ToArray();
                    break;
                case HierarchyTreeType.SpaceModel:
                    // Tree types other than Space and SpaceModel are not filtered.
                    transforms = transforms.Where(child => !child.gameObject.CompareTag("WidgetTools")).ToArray();
                    break;
            }
        }

        /// <summary>
        ///     Creates a key value pair relation between a transform and its parent
        /// </summary>
        private Dictionary<Transform, Transform> AssignParents(Transform root, Transform[] transforms)
        {
            var childToParent = new Dictionary<Transform, Transform>();
            var rootParent = root.parent;
            //Find parents of all of them
            foreach (var child in transforms)
            {
                Transform parent = null;
                // Only a transform whose parent equals root.parent (normally root itself) gets
                // null and later becomes a root. Every other transform records its real parent
                // even if that parent was filtered out. Such a transform then finds no parent
                // element and isn't a root either.
                if (child.parent != rootParent) parent = child.parent;

                // Add can't collide here because GetComponentsInChildren returns each transform
                // once.
                childToParent.Add(child, parent);
            }

            return childToParent;
        }

        /// <summary>
        /// Starts a try-catch block for generating tree elements
        /// <see cref="GenerateTreeElementsAsync"/>
        /// </summary>
        /// <returns></returns>
        private async UniTask StartTreeElementCreation()
        {
            try
            {
                await GenerateTreeElementsAsync();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        /// <summary>
        ///     <para>Generates the tree elements</para>
        ///     <para>A collection of elements which control the hierarchy tree they're located is:</para>
        ///     <para>
        ///         1. FillProperties, which generates the available properties (visibility, focus,...)
        ///         and assigns them to tree element property list and hierarchy tree property containers
        ///         (which helps when updating properties)
        ///     </para>
        ///     <para>2. FillHierarchyTree, which assigns children and parent mappings for each tree element</para>
        ///     <para>3. GenerateLeafIdentifierAsync, which assigns unique identifiers for each tree element</para>
        ///     <para>4. InitializeCollapsedElements, which initializes collapsed element list</para>
        /// </summary>
        /// <returns>Awaitable task</returns>
        private async UniTask GenerateTreeElementsAsync()
        {
            CalnoDex.DebugLog("Generating tree elements...", this);
            // Yields so that building resumes on a later player-loop step instead of inside the
            // caller's synchronous part.
            await UniTask.Yield();

            // Creates every element and map entry first, because linking parents needs all of them
            // to exist.
            FillProperties();

            FillHierarchyTree();

            CalnoDex.DebugLog("New tree state: Creating", this);
            // Creating is queued only after links exist, so OnCreated sees the full structure.
            _tree.UpdateStatus(InitializationStatus.Creating);

            // Once this list is non-empty, UpdateTree starts working through the queue. OnCreated
            // can therefore fire while guids are still being assigned below.
            _tree.UpdateHierarchyNodeList();
            CalnoDex.DebugLog("Generating leaf identifiers...", this);
            await GenerateLeafIdentifierAsync();

            CalnoDex.DebugLog("Initializing collapsed elements...", this);
            InitializeCollapsedElements();
            CalnoDex.DebugLog("New tree state: Initializing", this);
            // Queued last, so OnInitialized and IsInitialized only follow once guids and collapse
            // state are in place.
            _tree.UpdateStatus(InitializationStatus.Initializing);

            CalnoDex.DebugLog("Finished generating tree elements.", this);

        }

        /// <summary>
        ///     Assigns a unique guid for each hierarchy tree element
        /// </summary>
        /// <seealso cref="HierarchyGuidGenerator" />
        private async Task GenerateLeafIdentifierAsync()
        {
            var tree = _tree;
            // Guids are assigned only for SpaceModel trees.
            if (tree.HierarchyTreeType != HierarchyTreeType.SpaceModel) return;

            foreach (var root in tree.Roots)
            {
                string modelName = root.ModelNode.gameObject.name;

                var allChildNodes = root.AllChildren.ToArray();

                CalnoDex.DebugLog("Assigning guids...", this);
                await HierarchyGuidGenerator.AssignGuidsAsync(allChildNodes, modelName);
            }
        }

        /// <summary>
        ///     Fills the map of hierarchy tree with constructed <see cref="HierarchyTreeElement" />s
        /// </summary>
        private void FillHierarchyTree()
        {
            AssignParents();
            // Links are all set by AssignParents first, and then each element's full child and
            // parent lists are filled from them.
            foreach (var element in _tree.NodeMap.Values)
            {
                element.FillAllChildren();
                element.FillAllParents();
            }
        }

        /// <summary>
        /// Initializes visible elements dictionary
        /// </summary>
        /// <seealso cref="HierarchyTreeElement.VisibleState"/>
        private void InitializeCollapsedElements()
        {
            // Cleared first so that a rebuild doesn't hit duplicate keys on Add.
            _tree.CollapsedElements.Clear();
            foreach (var node in _tree.HierarchyNodes)
            {
                _tree.CollapsedElements.Add(node, false);

                var children = node.AllChildren;
                if (children == null) continue;
                // Every descendant starts out visible. ToDictionary throws if AllChildren lists an
                // element twice.
                var resultDict = children.ToDictionary(e => e, value => false);
                node.VisibleState = resultDict;
            }
        }

        /// <summary>
        ///     <para>
        ///         Assigns parent child relations from <see cref="_childParentDict"/>
        ///         to hierarchy tree
        ///     </para>
        ///     <remarks>Hierarchy tree added here is "not" a sub hierarchy</remarks>
        /// </summary>
        /// <seealso cref="AddRootNode"/>
        private void AssignParents()
        {
            foreach (var pair in _tree.NodeMap)
            {
                var childNode = pair.Key;
                var treeElement = pair.Value;

                var parent = treeElement.ParentModelNode;
                // Roots are added in map enumeration order, so Roots[0] is the first parentless
                // entry.
                if (parent == null)
                {
                    //Means that this is a root element
                    _tree.AddRootNode(treeElement);
                    continue;
                }

                var hierarchyNode = _tree.GetHierarchyNode(parent);
                // A parent that was filtered out has no element, so the child gets no parent link.
                if (hierarchyNode != null)
                {
                    hierarchyNode.ModelChildren.Add(childNode);
                    hierarchyNode.HierarchyTreeChildren.Add(treeElement);
                }

                // Roots skip this call because of the continue above.
                treeElement.UpdateDepth();
            }
        }

        /// <summary>
        /// Gets a list of <see cref="Type"/> generated from <see cref="IHierarchyTreeProfile"/>
        /// </summary>
        /// <returns></returns>
        private List<Type> GetNodeProperties()
        {
            var profileProperties = _profileProperties;
            var properties = new List<Type>();

            // A missing type list yields no properties. Null entries and types that aren't
            // IHierarchyElementProperty are dropped without notice.
            if (profileProperties == null)
            {
                return properties;
            }

            foreach (var type in profileProperties)
            {
                if (type == null) continue;
                if (typeof(IHierarchyElementProperty).IsAssignableFrom(type))
                    properties.Add(type);
            }

            return properties;
        }

        /// <summary>
        /// Adds properties to hierarchy tree element
        /// </summary>
        private void FillProperties()
        {
            //Fetch all the concrete types of IHierarchyElementProperty
            List<Type> properties = GetNodeProperties();

            //From the child-parent map, create hierarchy tree elements and their property list
            foreach (var pair in _childParentDict)
            {
                var child = pair.Key;
                var parent = pair.Value;

                var hierarchyNode = new HierarchyTreeElement(child, parent, _tree, HierarchyTreeElementType.None);
                _tree.AddNodeMapping(child, hierarchyNode);
                // Lets a collapse on any element update the tree's collapse map.
                hierarchyNode.CollapsedEvent += _tree.TreeElement_Collapsed;
                CreateElementProperties(properties, hierarchyNode);
            }
        }

        /// <summary>
        /// Creates properties to hierarchy tree element
        /// </summary>
        /// <param name="properties">Generated list of properties from profile</param>
        /// <param name="element">Current hierarchy element which will get the properties</param>
        private void CreateElementProperties(List<Type> properties, HierarchyTreeElement element)
        {
            foreach (var property in properties)
            {
                // Each property type needs a public constructor that takes the element, or
                // Activator throws.
                var prop = (IHierarchyElementProperty)Activator.CreateInstance(property, element);
                // Changes are routed to the tree's container, which dispatches them once the build
                // queue is empty.
                prop.OnPropertyChanged += _tree.PropertyContainer.OnPropertyChanged;
                element.AddProperty(prop);
            }
        }

        /// <summary>
        ///     <para>Adds a new sub hierarchy tree to existing hierarchy tree</para>
        ///     <para>
        ///         A sub hierarchy tree is a subset of the existing hierarchy tree
        ///         and can be added to multiple by trees
        ///     </para>
        ///     <example>
        ///         ProjectSpace (a tree) containing ModelSpace (a subtree)
        ///         and ModelSpace containing AssetBundle (a subtree)
        ///     </example>
        /// </summary>
        /// <param name="subTree">A sub hierarchy which will be added to <see cref="rootTree"/></param>
        /// <param name="rootTree">A hierarchy tree which <see cref="subTree"/> will be added to the end</param>
        public void AddSubHierarchyTree(HierarchyTree subTree, HierarchyTree rootTree)
        {
            var subTreeElements = subTree.HierarchyNodes;

            var parentObject = CalnoDex.AppWorldService.ModelRoot.transform;
            var treeParentElement = rootTree.GetHierarchyNode(parentObject);

            var allModelParents = new List<HierarchyTreeElement>();
            // The attach point's ancestors plus the attach point itself. These are appended to
            // every subtree element's parents.
            allModelParents.AddRange(treeParentElement.AllParents);
            allModelParents.Add(treeParentElement);

            var modelNodes = rootTree.NodeMap.Keys.ToList();

            // The subtree entries go right after the attach point in map order, so HierarchyNodes
            // lists them under it.
            var parentIndex = modelNodes.IndexOf(parentObject);

            // Throws if any subtree node is already mapped in rootTree.
            rootTree.AddNodeMappingAtIndex(subTree.ModelNodes, subTreeElements, parentIndex + 1);

            rootTree.UpdateHierarchyNodeList();

            // Only the first root is attached, and any other subtree roots get no parent link.
            var subTreeRootElement = subTree.Roots[0];
            subTreeRootElement.ParentModelNode = parentObject;
            subTreeRootElement.ParentHierarchyTreeNode = rootTree.GetHierarchyNode(parentObject);

            foreach (var subTreeElement in subTreeElements)
            {
                //Add parents of the tree element
                subTreeElement.AllParents.AddRange(allModelParents);
                subTreeElement.UpdateDepth();
            }

            // Only the subtree root's properties are initialised here.
            subTreeRootElement.Properties.Values.ForEach(prop => prop.Init());

            //Update parent, add child
            treeParentElement.ModelChildren.Add(subTreeRootElement.ModelNode);
            treeParentElement.HierarchyTreeChildren.Add(subTreeRootElement);

            //Neccessary if none of the expanded elements is collapsed
            allModelParents.Reverse();
            foreach (var parentElement in allModelParents)
            {
                UpdateChildParentList(parentElement);
            }
        }

        /// <summary>
        ///     Deletes a subtree from hierarchy tree
        /// </summary>
        /// <param name="subTree">A sub hierarchy which will be detached <see cref="rootTree"/></param>
        /// <param name="rootTree">A hierarchy tree which <see cref="subTree"/> will be detached from</param>
        public void DeleteSubHierarchyTree(HierarchyTree subTree, HierarchyTree rootTree)
        {
            var parentObject = CalnoDex.AppWorldService.ModelRoot.transform;

            // Elements are only detached from rootTree, not destroyed.
            RemoveElementsFromRootTree(subTree.Roots[0], rootTree, parentObject);
        }

        /// <summary>
        ///     Deletes an element from hierarchy tree
        /// </summary>
        /// <param name="deletedElement">A sub hierarchy which will be detached</param>
        /// <param name="rootTree">A hierarchy tree which <see cref="deletedElement"/> will be detached from</param>
        /// <param name="deletedElementParent">Parent transform of the deleted element</param>
        public void DeleteTreeElement(HierarchyTreeElement deletedElement, HierarchyTree rootTree, Transform deletedElementParent)
        {
            RemoveElementsFromRootTree(deletedElement, rootTree, deletedElementParent);
            // Detached first, so the element is destroyed after rootTree no longer references it.
            deletedElement.Destroy();
        }

        /// <summary>
        /// Removes an element from hierarchy tree
        /// </summary>
        /// <param name="removedElement">A sub hierarchy which will be detached</param>
        /// <param name="rootTree">A hierarchy tree which <see cref="removedElement"/> will be detached from</param>
        /// <param name="removedElementParent">Parent</param>
        private void RemoveElementsFromRootTree(HierarchyTreeElement removedElement, HierarchyTree rootTree, Transform removedElementParent)
        {
            // Every node listed here loses its mapping in rootTree.
            var allRemovedNodes = removedElement.AllChildren;

            var nodeMap = rootTree.NodeMap;
            // Removing an absent key returns false rather than throwing.
            foreach (var subtreeNode in allRemovedNodes) nodeMap.Remove(subtreeNode.ModelNode);
            rootTree.UpdateHierarchyNodeList();

            // The parent transform must be mapped in rootTree, or this throws.
            var rootTreeParent = rootTree.GetHierarchyNode(removedElementParent);
            rootTreeParent.ModelChildren.Remove(removedElement.ModelNode);
            rootTreeParent.HierarchyTreeChildren.Remove(removedElement);

            // Copied so that the set stays fixed while AllParents lists are edited below.
            var parentElements = new List<HierarchyTreeElement>(removedElement.AllParents);

            foreach (var parentElement in parentElements)
            {
                UpdateChildParentList(parentElement);
            }

            foreach (var childElement in allRemovedNodes)
            {
                // Strips only the ancestors above the detach point, so links inside the removed
                // subtree stay intact.
                childElement.AllParents.RemoveRange(parentElements);
            }
        }

        /// <summary>
        /// Adds an element to hierarchy tree
        /// </summary>
        /// <param name="currentNode">Current node transform</param>
        /// <param name="parentNode">Parent node transform</param>
        /// <param name="tree">Root hierarchy tree</param>
        /// <param name="treeElementType">Added element type</param>
        public void AddHierarchyElement(Transform currentNode, Transform parentNode, HierarchyTree tree, HierarchyTreeElementType treeElementType)
        {
            // Rebinds this builder, so Tree and any later calls act on the given tree.
            _tree = tree;
            var properties = GetNodeProperties();

            var hierarchyNode = new HierarchyTreeElement(currentNode, parentNode, _tree, treeElementType);

            hierarchyNode.UpdateDepth();

            // Rebuilds the new element's own lists from its current links before it is mapped.
            UpdateChildParentList(hierarchyNode);
            // An existing mapping for the same transform is replaced.
            _tree.AddNodeMapping(currentNode, hierarchyNode);
            hierarchyNode.CollapsedEvent += _tree.TreeElement_Collapsed;

            CreateElementProperties(properties, hierarchyNode);

            // Refreshed so that name and guid lookups find the new element.
            _tree.UpdateHierarchyNodeList();

            UpdateParentTreeElement(parentNode, currentNode, hierarchyNode);

        }

        /// <summary>
        /// Updates parent tree element after adding a child element
        /// </summary>
        /// <param name="parentNode">Parent Node</param>
        /// <param name="childNode">Child node</param>
        /// <param name="childElement">Child tree element</param>
        private void UpdateParentTreeElement(Transform parentNode, Transform childNode, HierarchyTreeElement childElement)
        {
            HierarchyTreeElement parentHierarchyNode;
            parentHierarchyNode = _tree.GetHierarchyNode(parentNode);

            // parentNode must be mapped, or this throws.
            parentHierarchyNode.ModelChildren.Add(childNode);
            parentHierarchyNode.HierarchyTreeChildren.Add(childElement);

            // Cleared so that refilling rebuilds the lists from current links instead of adding to
            // them.
            parentHierarchyNode.AllChildren.Clear();
            parentHierarchyNode.AllParents.Clear();

            parentHierarchyNode.FillAllChildren();
            parentHierarchyNode.FillAllParents();

            parentHierarchyNode.UpdateDepth();
            var allParentNodes = parentHierarchyNode.AllParents;
            // Each ancestor is refreshed so that its AllChildren includes the new element.
            foreach (var allParentNode in allParentNodes)
            {
                UpdateChildParentList(allParentNode);
            }
        }

        /// <summary>
        /// Clears all children and parents then fills them up
        /// </summary>
        /// <param name="treeElement"></param>
        private void UpdateChildParentList(HierarchyTreeElement treeElement)
        {
            // The lists are emptied before filling, so repeated calls don't accumulate entries.
            treeElement.AllChildren.Clear();
            treeElement.AllParents.Clear();
            treeElement.FillAllChildren();
            treeElement.FillAllParents();
        }
    }
}
