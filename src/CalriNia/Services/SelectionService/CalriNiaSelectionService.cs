/*
 * Tracks which hierarchy elements are selected, lends selection tools, maps the Transforms a tool
 * hits to hierarchy elements, and raises events when the selection changes. Selection and preview
 * state live on each element's ElementSelectedProperty and ElementPreviewSelectedProperty, and the
 * snapshot properties below re-read that state on every access, so "previous" and "new" sets are
 * just reads taken before and after a change. A tool session runs GetSelectionTool to get an id,
 * then optional previews, then ApplySelection, and ends with CancelSelection. Hierarchy trees
 * arrive through the listener callbacks and feed both the raycast colliders and the Transform
 * lookup. Smart parent suggestions are computed on worker tasks, and their results are queued for
 * Update to deliver.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.Raycast;
using CalriNia.Services.HierarchyService;
using UnityEngine;

namespace CalriNia.Services.SelectionService
{
    public class CalriNiaSelectionService : BaseVeldeLinService, ICalriNiaSelectionService, IHierarchyTreeListener
    {
        /// <summary>
        /// Stays null until Initialize succeeds. OnHierarchyTreeAdded and every tool created here
        /// depend on it, so trees added before initialization hit a null raycast.
        /// </summary>
        private ICalriNiaRayCast _rayCast;

        public ICalriNiaRayCast RayCast => _rayCast;

        /// <summary>
        /// Cast in the constructor. Initialize tests it with Unity's implicit bool conversion, so a
        /// missing or destroyed profile only stops initialization.
        /// </summary>
        private readonly CalriNiaSelectionServiceConfiguration _configurationProfile;

        private HierarchyTreeElement _lastSmartSuggestion;

        /// <summary>
        /// Builds a new set on every read. Each caller therefore holds an independent snapshot that
        /// later selection changes do not alter. Comparing a read taken before a change with one
        /// taken after it is how every SelectionChangedEventArgs here is built.
        /// </summary>
        private HashSet<HierarchyTreeElement> _currentSelection =>
            new HashSet<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements);

        public HashSet<HierarchyTreeElement> CurrentlySelectedHierarchyElements => _currentSelection;

        /// <summary>
        /// Static snapshots of the global preview-selected and preview-unselected elements. Because
        /// each read is a copy, loops can change preview or selection state while enumerating them.
        /// </summary>
        private static HashSet<HierarchyTreeElement> _currentPreviewSelected =>
            new HashSet<HierarchyTreeElement>(ElementPreviewSelectedProperty.AllPreviewSelectedElements);
        private static HashSet<HierarchyTreeElement> _currentPreviewUnSelected =>
            new HashSet<HierarchyTreeElement>(ElementPreviewSelectedProperty.AllPreviewUnSelectedElements);

        /// <summary>
        /// One stack of idle tools per configuration. Only configurations with a positive
        /// AvailableInstances are filled. Initialize replaces the whole dictionary, and
        /// GetSelectionTool indexes it directly, so a pooled configuration that is missing from the
        /// profile throws KeyNotFoundException.
        /// </summary>
        private Dictionary<BaseSelectionToolConfiguration, Stack<ICalriNiaSelectionTool>> _toolsPool =
            new Dictionary<BaseSelectionToolConfiguration, Stack<ICalriNiaSelectionTool>>();

        /// <summary>
        /// Guards _hierarchyTrees because GetHierarchyElement also runs on worker tasks started by
        /// GetSmartParentSuggestion, while trees are added and removed from the listener callbacks.
        /// </summary>
        private readonly object _hierarchyTreesLock = new object();
        private readonly HashSet<HierarchyTree> _hierarchyTrees = new HashSet<HierarchyTree>();

        public CalriNiaSelectionService(BaseCalnoDexServiceConfiguration configurationProfile,
            Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            _configurationProfile = (CalriNiaSelectionServiceConfiguration) configurationProfile;

            // Keyed by ToolID. Dictionary.Add throws if a lent tool reports an id that is already
            // active.
            CurrentlyActiveTools = new Dictionary<int, ICalriNiaSelectionTool>();
        }

        public Dictionary<int, ICalriNiaSelectionTool> CurrentlyActiveTools { get; }

        public event EventHandler<SelectionChangedEventArgs> SelectionChangedEvent;

        /// <summary>
        /// The private overload raises the event with this service as sender. The public one lets
        /// callers forward an event under another sender.
        /// </summary>
        private void OnSelectionChanged(SelectionChangedEventArgs args)
        {
            OnSelectionChanged(this, args);
        }

        public void OnSelectionChanged(object sender, SelectionChangedEventArgs args)
        {
            SelectionChangedEvent?.Invoke(sender, args);
        }

        public event EventHandler<SelectionPreviewEventData> PreviewUpdatedEvent;

        public event EventHandler<SelectionSmartSuggestionResultEventArgs> SmartSuggestionResultEvent;

        public event EventHandler<SelectionPreparationEventArgs> PreparationProgressEvent;

        /// <summary>
        /// The tree is registered for Transform lookup before colliders are built.
        /// PreparationProgressEvent is handed to the raycast so that it can report collider
        /// preparation to subscribers.
        /// </summary>
        public void OnHierarchyTreeAdded(List<HierarchyTreeElement> roots, HierarchyTree tree)
        {
            lock (_hierarchyTreesLock)
            {
                _hierarchyTrees.Add(tree);
            }

            _rayCast.InitializeColliders(roots.Select(e => e.ModelNode).ToList(), PreparationProgressEvent);
        }

        public void OnBeforeHierarchyTreeRemoved(HierarchyTree tree)
        {
            lock (_hierarchyTreesLock)
            {
                _hierarchyTrees.Remove(tree);

                // Snapshot taken inside the lock before the tree's nodes are cleared, so the event
                // shows exactly what the removal deselected.
                var previousSelection = _currentSelection;
                foreach (var element in tree.HierarchyNodes)
                {
                    // Clears the selected flag on every node of the departing tree; nodes without
                    // the property are skipped. The change event is raised even if none of them
                    // was selected.
                    element.GetProperty<ElementSelectedProperty>()?.SetValue(false, true);
                }

                var newSelection = _currentSelection;
                var selectionChangedArgs = new SelectionChangedEventArgs(previousSelection, newSelection, true);
                OnSelectionChanged(selectionChangedArgs);
            }
        }

        /// <summary>
        /// Replaces the whole selection. Every currently selected element is cleared first, so the
        /// given set becomes the exact new selection. Elements in both sets are cleared and then
        /// set again.
        /// </summary>
        public void SetSelection(HashSet<HierarchyTreeElement> selection, bool invokeEvents, bool smartSuggestion,
            SelectionSmartSuggestionThresholdOption smartSuggestionThreshold, bool logsUserAction)
        {
            var previousSelection = _currentSelection;

            DeselectAll(_currentSelection);
            SetElementsSelected(selection, true);

            var newSelection = _currentSelection;

            if (invokeEvents)
            {
                var selectionChangedArgs =
                    new SelectionChangedEventArgs(previousSelection, newSelection, logsUserAction);
                OnSelectionChanged(selectionChangedArgs);
            }

            // The threshold option is a nullable wrapper here. Suggestions are requested only when
            // both the flag and a threshold are given, and the suggestion runs on the post-change
            // snapshot.
            if (smartSuggestion && smartSuggestionThreshold != null)
            {
                DoSmartParentSuggestionAsync(newSelection, smartSuggestionThreshold.Value);
            }
        }

        /// <summary>
        /// Unlike SetSelection, this clears only the given elements; everything else stays
        /// selected.
        /// </summary>
        public void SetDeselectAll(HashSet<HierarchyTreeElement> deselectionElements, bool invokeEvents, bool smartSuggestion,
            SelectionSmartSuggestionThresholdOption smartSuggestionThreshold, bool logsUserAction)
        {
            var previousSelection = _currentSelection;

            DeselectAll(deselectionElements);

            var newSelection = _currentSelection;

            if (invokeEvents)
            {
                var selectionChangedArgs =
                    new SelectionChangedEventArgs(previousSelection, newSelection, logsUserAction);
                OnSelectionChanged(selectionChangedArgs);
            }

            if (smartSuggestion && smartSuggestionThreshold != null)
            {
                DoSmartParentSuggestionAsync(newSelection, smartSuggestionThreshold.Value);
            }
        }

        /// <summary>
        /// Returns -1 if the configuration is inactive or has zero instances. A positive
        /// AvailableInstances lends a pooled tool and returns -1 once the pool is empty. For
        /// example, with 2 instances, a third call fails until CancelSelection returns one. A
        /// negative count creates a new tool on every call and is never pooled.
        /// </summary>
        public int GetSelectionTool(GetSelectionToolArgs getSelectionArgs)
        {
            if (!getSelectionArgs.ToolConfiguration.Active ||
                getSelectionArgs.ToolConfiguration.AvailableInstances == 0)
            {
                Debug.LogWarning(
                    $"Tool {getSelectionArgs.ToolConfiguration} is disabled and can not be used for manipulation!");
                return -1;
            }

            ICalriNiaSelectionTool newTool;

            if (getSelectionArgs.ToolConfiguration.AvailableInstances > 0)
            {
                if (_toolsPool[getSelectionArgs.ToolConfiguration].Count == 0)
                {
                    Debug.LogWarning(
                        $"The maximum mount of active instance for tool {getSelectionArgs.ToolConfiguration} is already reached!"
                    );
                    return -1;
                }

                newTool = _toolsPool[getSelectionArgs.ToolConfiguration].Pop();
            }
            else
            {
                var toolArgs = new SelectionToolArgs(getSelectionArgs.ToolConfiguration, _rayCast);
                newTool = (ICalriNiaSelectionTool) Activator.CreateInstance(getSelectionArgs.ToolConfiguration.ToolType,
                    toolArgs);
            }

            // Runs on each lending, including reuse of a pooled tool; it pairs with Terminate in
            // CancelSelection.
            newTool.Initialize();

            CurrentlyActiveTools.Add(newTool.ToolID, newTool);

            return newTool.ToolID;
        }

        /// <summary>
        /// Replaces any existing preview with one computed from the tool's current hit. The
        /// selection mode receives the current selection, the hit elements and true for its last
        /// argument; ApplySelection passes false on its direct path.
        /// </summary>
        public void SelectionPreview(int toolId, SelectionArgs selectionArgs,
            SelectionEventArgs selectionEventArgs)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            ResetPreview();

            var activeTool = CurrentlyActiveTools[toolId];
            var selectedTransforms = activeTool.GetSelection(selectionEventArgs);

            var selectionMode = selectionArgs.SelectionMode;
            var selectedElements = TransformsToElements(selectedTransforms);
            selectionMode.ApplySelection(_currentSelection.ToList(), selectedElements.ToList(), true);

            // Tells ApplySelection to commit the stored preview states rather than query the tool
            // again.
            activeTool.PreviewAvailable = true;
        }

        /// <summary>
        /// Only raises PreviewUpdatedEvent with empty data, for listeners of the simple preview. It
        /// leaves element preview properties untouched.
        /// </summary>
        public void ClearPreviewSimple(int toolId)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            PreviewUpdatedEvent?.Invoke(this, new SelectionPreviewEventData());
        }

        /// <summary>
        /// Resets element preview properties and marks the tool as having no preview, so a
        /// following ApplySelection queries the tool directly.
        /// </summary>
        public void ClearPreview(int toolId)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            var activeTool = CurrentlyActiveTools[toolId];

            ResetPreview();

            activeTool.PreviewAvailable = false;
        }

        /// <summary>
        /// The simple preview is produced by the tool itself. It receives PreviewUpdatedEvent so it
        /// can raise the event with its own data.
        /// </summary>
        public void SelectionPreviewSimple(int toolId, SelectionEventArgs selectionEventArgs)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            CurrentlyActiveTools[toolId].CreateSimplePreview(selectionEventArgs, PreviewUpdatedEvent);
        }

        /// <summary>
        /// Commits a selection through an active tool. With a stored preview, preview-selected
        /// elements become selected, preview-unselected ones are deselected, and the preview is
        /// cleared. Otherwise the tool is queried now and the mode applies the result. Bubble-up,
        /// the change event and the optional suggestion follow. A null SelectionMode returns
        /// silently, leaving any preview in place and raising no event.
        /// </summary>
        public void ApplySelection(int toolId, SelectionArgs selectionArgs,
            SelectionEventArgs selectionEventArgs, bool logsUserAction)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            if (selectionArgs.SelectionMode == null) return;

            var activeTool = CurrentlyActiveTools[toolId];

            var previousSelection = _currentSelection;

            if (activeTool.PreviewAvailable)
            {
                // Both preview sets are copies, so selecting elements inside these loops does not
                // modify the collections being enumerated.
                foreach (var element in _currentPreviewSelected)
                {
                    SetElementSelected(element, true);
                }

                foreach (var element in _currentPreviewUnSelected)
                {
                    SetElementSelected(element, false);
                }

                ResetPreview();
            }
            else
            {
                var selectedTransforms = activeTool.GetSelection(selectionEventArgs);

                var selectedElements = TransformsToElements(selectedTransforms);
                selectionArgs.SelectionMode.ApplySelection(_currentSelection.ToList(), selectedElements.ToList(), false);
            }

            var newSelection = _currentSelection;

            if (selectionArgs.IsSmartBubbleUpSelection)
            {
                DoBubbleUpSelection(newSelection);
                // Re-read because bubble-up may have selected parent elements, and the event must
                // include them.
                newSelection = _currentSelection;
            }

            var selectionChangedArgs = new SelectionChangedEventArgs(previousSelection, newSelection, logsUserAction);
            OnSelectionChanged(selectionChangedArgs);

            if (selectionArgs.IsSmartSuggestion)
            {
                DoSmartParentSuggestionAsync(newSelection, selectionArgs.SmartSuggestionThreshold);
            }
        }

        /// <summary>
        /// Tears down in a fixed order: simple-preview listeners are told to clear, preview
        /// properties are reset while the tool is still registered (both clear calls require that),
        /// then the tool terminates. Only tools from a positive-instance pool go back on the stack;
        /// unlimited tools are dropped.
        /// </summary>
        public void CancelSelection(int toolId)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            var activeTool = CurrentlyActiveTools[toolId];

            ClearPreviewSimple(toolId);
            ClearPreview(toolId);
            activeTool.Terminate();

            CurrentlyActiveTools.Remove(toolId);
            if (activeTool.Configuration.AvailableInstances > 0)
            {
                _toolsPool[activeTool.Configuration].Push(activeTool);
            }
        }

        /// <summary>
        /// Recomputes a suggestion for the current selection, for example after the threshold
        /// changes. The result arrives through SmartSuggestionResultEvent.
        /// </summary>
        public void ResendSmartSuggestion(SelectionSmartSuggestionThresholdOption thresholdOption)
        {
            DoSmartParentSuggestionAsync(_currentSelection, thresholdOption.Value);
        }

        /// <summary>
        /// Stops after logging if the profile is missing or fails its sanity check, and then never
        /// signals completion. Otherwise it creates the raycast from the configured type with its
        /// parameterless constructor and builds the tool pools before the main-thread step.
        /// </summary>
        protected override void Initialize()
        {
            if (!_configurationProfile)
            {
                Debug.LogError("No Configuration Profile referenced!");
                return;
            }

            if (!_configurationProfile.ConfigurationSanityCheck)
            {
                Debug.LogError("Failed Configuration Sanity Check!");
                return;
            }

            _rayCast = (ICalriNiaRayCast) Activator.CreateInstance(_configurationProfile.RayCast);

            _toolsPool = InitializeSelectionTools(_rayCast);

            // Instantiating a Unity object must happen on Unity's main thread. Completion is
            // signalled only after the optional prefab exists under CalnoDex.Transform.
            RunOnMainThread(() =>
            {
                if (_configurationProfile.OptionalRayCastSystemPrefab)
                {
                    UnityEngine.Object.Instantiate(_configurationProfile.OptionalRayCastSystemPrefab, CalnoDex.Transform);
                }

                OnInitializationCompletedSuccessfully();
            });
        }

        /// <summary>
        /// Clears preview and selection without raising SelectionChangedEvent.
        /// </summary>
        public override void Reset()
        {
            ResetPreview();
            DeselectAll(_currentSelection);
        }

        private void ResetPreview()
        {
            foreach (var element in _currentPreviewSelected)
            {
                element.GetProperty<ElementPreviewSelectedProperty>()
                    ?.SetValue(PreviewSelectionState.None, true);
            }

            foreach (var element in _currentPreviewUnSelected)
            {
                element.GetProperty<ElementPreviewSelectedProperty>()
                    ?.SetValue(PreviewSelectionState.None, true);
            }
        }

        /// <summary>
        /// Clears only the elements passed in. Callers pass _currentSelection to clear everything.
        /// </summary>
        private void DeselectAll(HashSet<HierarchyTreeElement> deselectionElements)
        {
            foreach (var element in deselectionElements)
            {
                element.GetProperty<ElementSelectedProperty>()?.SetValue(false, true);
            }
        }

        /// <summary>
        /// For each selected element, checks its parent once. If every child of that parent is
        /// selected, the parent is selected too, and the check repeats one level up. For example,
        /// selecting both children A and B of P selects P, then P's parent is tested in the same
        /// way. The dedupe set is local to each call.
        /// </summary>
        private static void DoBubbleUpSelection(ICollection<HierarchyTreeElement> selection)
        {
            if (selection == null || selection.Count == 0) return;

            var parentsToExpand = new HashSet<HierarchyTreeElement>();
            foreach (var element in selection)
            {
                var parentElement = element.ParentHierarchyTreeNode;

                if (parentElement == null || parentsToExpand.Contains(parentElement)) continue;

                parentsToExpand.Add(parentElement);

                if (!AllChildrenSelected(parentElement)) continue;

                SetElementSelected(parentElement, true);
                var newSelection = new HashSet<HierarchyTreeElement> {parentElement};
                DoBubbleUpSelection(newSelection);
            }
        }

        /// <summary>
        /// A childless element returns false, so leaves are never treated as fully selected. A
        /// child without the selected property counts as unselected.
        /// </summary>
        private static bool AllChildrenSelected(HierarchyTreeElement element)
        {
            if (element.ChildCount == 0)
            {
                return false;
            }

            foreach (var childNode in element.HierarchyTreeChildren)
            {
                var selectedProperty = childNode.GetProperty<ElementSelectedProperty>();
                if (selectedProperty == null) return false;

                if (!selectedProperty.Value) return false;
            }

            return true;
        }

        private static void SetElementsSelected(IEnumerable<HierarchyTreeElement> selection, bool selected)
        {
            foreach (var hierarchyElement in selection)
            {
                SetElementSelected(hierarchyElement, selected);
            }
        }

        private static void SetElementSelected(HierarchyTreeElement element, bool selected)
        {
            element.GetProperty<ElementSelectedProperty>()?.SetValue(selected, true);
        }

        /// <summary>
        /// Fire-and-forget. The snapshot passed in is not shared with later selection changes, and
        /// the result reaches SmartSuggestionResultEvent only when Update drains the queue.
        /// </summary>
        private void DoSmartParentSuggestionAsync(ICollection<HierarchyTreeElement> selection, float threshold)
        {
            Task.Run(() => { DoSmartParentSuggestion(selection, threshold, SmartSuggestionResultEvent); });
        }

        /// <summary>
        /// Transform lookup runs on the worker task, which is why GetHierarchyElement locks.
        /// onResult is invoked later from Update.
        /// </summary>
        public void GetSmartParentSuggestion(ICollection<Transform> selection, float threshold,
            EventHandler<SelectionSmartSuggestionResultEventArgs> onResult)
        {
            Task.Run(() =>
            {
                DoSmartParentSuggestion(TransformsToElements(selection), threshold, onResult);
            });
        }

        /// <summary>
        /// Runs queued suggestion callbacks on whatever thread calls Update. Actions enqueued while
        /// draining are picked up by the same loop.
        /// </summary>
        public override void Update()
        {
            if (_mainThreadActions.Count > 0)
            {
                while (_mainThreadActions.TryDequeue(out var action))
                {
                    action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Written by worker tasks and read by Update, hence the concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<Action> _mainThreadActions = new ConcurrentQueue<Action>();

        /// <summary>
        /// Each selected node walks up its ancestors, counting how many selected nodes share each
        /// ancestor. The first ancestor whose count divided by the selection size exceeds the
        /// threshold is suggested. Example: A, B and C under P, D elsewhere, threshold 0.5. P
        /// reaches 1/4, then 2/4 (not above 0.5), then 3/4 on C, so P is suggested. Nodes whose
        /// direct parent is missing, Armature or Root are skipped. No match or an empty selection
        /// yields null.
        /// </summary>
        private void DoSmartParentSuggestion(ICollection<HierarchyTreeElement> selection, float threshold,
            EventHandler<SelectionSmartSuggestionResultEventArgs> onSuggestion)
        {
            if (selection.Count <= 0)
            {
                _mainThreadActions.Enqueue(() => { onSuggestion?.Invoke(this, new SelectionSmartSuggestionResultEventArgs(null)); });
                return;
            }

            var visited = new Dictionary<HierarchyTreeElement, int>();
            foreach (var node in selection)
            {
                var parent = node.ParentHierarchyTreeNode;
                if (parent == null ||
                    parent.HierarchyTreeElementType == HierarchyTreeElementType.Armature ||
                    parent.HierarchyTreeElementType == HierarchyTreeElementType.Root)
                {
                    continue;
                }

                while (parent != null)
                {
                    if (visited.ContainsKey(parent)) visited[parent]++;
                    else visited.Add(parent, 1);

                    if (visited[parent] / (float) selection.Count > threshold)
                    {
                        var suggestion = parent;
                        _mainThreadActions.Enqueue(() =>
                        {
                            onSuggestion?.Invoke(this, new SelectionSmartSuggestionResultEventArgs(suggestion));
                        });
                        return;
                    }

                    parent = parent.ParentHierarchyTreeNode;
                }
            }

            _mainThreadActions.Enqueue(() =>
            {
                onSuggestion?.Invoke(this, new SelectionSmartSuggestionResultEventArgs(null));
            });
        }

        /// <summary>
        /// Creates AvailableInstances tools per configuration, each through a constructor taking
        /// SelectionToolArgs. A configuration listed twice shares one stack and is filled twice, so
        /// 2 plus 2 instances give 4 pooled tools.
        /// </summary>
        private Dictionary<BaseSelectionToolConfiguration, Stack<ICalriNiaSelectionTool>> InitializeSelectionTools(
            ICalriNiaRayCast rayCast)
        {
            var toolPool = new Dictionary<BaseSelectionToolConfiguration, Stack<ICalriNiaSelectionTool>>();

            foreach (var selectionToolConfig in _configurationProfile.AvailableToolConfigurations)
            {
                if (!toolPool.ContainsKey(selectionToolConfig))
                {
                    toolPool.Add(selectionToolConfig, new Stack<ICalriNiaSelectionTool>());
                }

                for (var i = 0; i < selectionToolConfig.AvailableInstances; i++)
                {
                    var toolArgs = new SelectionToolArgs(selectionToolConfig, _rayCast);
                    var tool =
                        (ICalriNiaSelectionTool) Activator.CreateInstance(selectionToolConfig.ToolType, toolArgs);
                    toolPool[selectionToolConfig].Push(tool);
                }
            }

            return toolPool;
        }

        /// <summary>
        /// Searches the registered trees in set order, and the first tree that knows the Transform
        /// wins.
        /// </summary>
        private bool GetHierarchyElement(out HierarchyTreeElement element, Transform transform)
        {
            element = null;

            lock (_hierarchyTreesLock)
            {
                foreach (var hierarchyTree in _hierarchyTrees)
                {
                    var hierarchyNode = hierarchyTree.GetHierarchyNode(transform);
                    if (hierarchyNode != null)
                    {
                        element = hierarchyNode;
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Transforms without a hierarchy element are dropped, and duplicates collapse into one
        /// element.
        /// </summary>
        public HashSet<HierarchyTreeElement> TransformsToElements(IEnumerable<Transform> transforms)
        {
            var hierarchyElementSet = new HashSet<HierarchyTreeElement>();
            foreach (var transform in transforms)
            {
                if (GetHierarchyElement(out var element, transform))
                {
                    hierarchyElementSet.Add(element);
                }
            }

            return hierarchyElementSet;
        }
    }
}
