/*
 * Hands out manipulation tools to callers and tracks which scene transforms have been changed so
 * they can be reset. On initialization it fills one stack of prebuilt tools for each configuration
 * with a positive instance count. StartManipulation then reuses an active tool of the same
 * configuration, pops a pooled one or, for a negative count, builds a new one, and registers it in
 * CurrentlyActiveTools under its ToolID. Callers pass that ID to UpdateManipulation and
 * EndManipulation, and EndManipulation returns limited tools to their stack. Snapshots of original
 * transforms are taken as hierarchy trees are added, and ResetAllManipulations applies them to the
 * marked objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities.ObjectInteractionUtils.ManipulationUtils;

namespace CalriNia.Services.ManipulationService
{
    public class CalriNiaManipulationService : BaseVeldeLinService, ICalriNiaManipulationService
    {
        #region Public
        public event ManipulationStartedEvent BeforeManipulationStart;
        public event ManipulationEndedEvent BeforeManipulationEnd;

        /// <summary>
        /// Transforms listed here are skipped by ResetAllManipulations and keep their manipulated
        /// mark.
        /// </summary>
        public List<Transform> LockObjects { get; set; } = new List<Transform>();

        /// <summary>
        /// Keyed by ToolID; holds each tool from StartManipulation until its EndManipulation.
        /// </summary>
        public readonly Dictionary<int, IManipulationTool> CurrentlyActiveTools = new Dictionary<int, IManipulationTool>();
        #endregion Public

        #region Protected
        public CalriNiaManipulationService(BaseCalnoDexServiceConfiguration configurationProfile, Type appServiceInterfaceType) : base(configurationProfile, appServiceInterfaceType)
        {
            _configurationProfile = (CalriNiaManipulationServiceConfiguration)configurationProfile;
        }

        protected override void Initialize()
        {
            base.Initialize();

            // If the check fails, the method returns before any pool is built.
            if (!_configurationProfile.ConfigurationSanityCheck)
            {
                Debug.LogError("Failed Configuration Sanity Check!");
                return;
            }

            // Only configurations with a positive instance count are pooled: zero means disabled,
            // and a negative count means tools are created on demand in StartManipulation.
            foreach (var toolConfiguration in _configurationProfile.AvailableToolConfigurations.Where(toolConfiguration => toolConfiguration.AvailableInstances > 0))
            {
                // A configuration listed twice adds its instances to the same stack.
                if (!_toolsPool.ContainsKey(toolConfiguration))
                {
                    _toolsPool.Add(toolConfiguration, new Stack<IManipulationTool>());
                }

                for (var i = 0; i < toolConfiguration.AvailableInstances; i++)
                {
                    // Each tool type needs a public constructor that takes its configuration,
                    // because it is built by reflection.
                    var tool = (IManipulationTool)Activator.CreateInstance(toolConfiguration.ToolType, new object[] { toolConfiguration });
                    _toolsPool[toolConfiguration].Push(tool);
                }
            }
        }

        public override void InitializeSelf()
        {
            base.InitializeSelf();
            OnInitializationCompletedSuccessfully();
        }

        public void UpdateOriginalTransform(Transform obj)
        {
            // Replaces the snapshot, so a later ResetAllManipulations restores this state instead
            // of the one taken when the tree was added.
            _originalTransforms[obj] = new TransformInfo(obj);
        }

        public void UpdateOriginalTransforms(ICollection<Transform> transforms)
        {
            foreach (var obj in transforms)
            {
                UpdateOriginalTransform(obj);
            }
        }
        #endregion

        #region Private
        private readonly CalriNiaManipulationServiceConfiguration _configurationProfile;
        /// <summary>
        /// Holds the snapshot for each transform that ResetAllManipulations applies; the same
        /// dictionary is also passed to every tool, wrapped read-only, as its original transforms.
        /// </summary>
        private readonly Dictionary<Transform, TransformInfo> _originalTransforms = new Dictionary<Transform, TransformInfo>();
        /// <summary>
        /// Transforms changed since their last reset; StartManipulation and MarkAsManipulated fill
        /// it, and ResetAllManipulations and tree removal empty it.
        /// </summary>
        private readonly HashSet<Transform> _manipulatedObjects = new HashSet<Transform>();

        private readonly Dictionary<BaseManipulationToolConfiguration, Stack<IManipulationTool>> _toolsPool = new Dictionary<BaseManipulationToolConfiguration, Stack<IManipulationTool>>();
        /// <summary>
        /// One slot shared by all tools: each StartManipulation overwrites it, and it is not
        /// cleared after being invoked, so the callback set last runs on every later
        /// EndManipulation.
        /// </summary>
        private Action _afterManipulationEnded;
        #endregion Private

        #region Interface OnRelationChanged from HierarchyService
        public void OnHierarchyTreeAdded(List<Transform> roots, HierarchyService.HierarchyTree tree)
        {
            // Known nodes have their snapshot replaced and new nodes are added, so every model
            // node of the tree ends with a snapshot taken at this call; _manipulatedObjects is
            // left untouched.
            foreach (var modelNode in tree.ModelNodes)
            {
                // when node is already in dictionary (from remapping of already stored content for example) refresh the stored transform
                if (_originalTransforms.ContainsKey(modelNode))
                {
                    _originalTransforms[modelNode] = (TransformInfo)modelNode;
                    // do not overwrite manipulated objects lists
                    continue;
                }

                _originalTransforms.Add(modelNode, (TransformInfo)modelNode);
            }
        }

        public void OnBeforeHierarchyTreeRemoved(HierarchyService.HierarchyTree tree)
        {
            // Both the snapshot and the manipulated mark are removed, so a later reset never
            // touches a transform of the removed tree.
            foreach (var modelNode in tree.ModelNodes)
            {
                if (_originalTransforms.ContainsKey(modelNode))
                {
                    _originalTransforms.Remove(modelNode);
                }

                if (_manipulatedObjects.Contains(modelNode))
                {
                    _manipulatedObjects.Remove(modelNode);
                }
            }
        }
        #endregion Interface OnRelationChanged from HierarchyService

        #region Interface ICalriNiaManipulationService
        public bool StartManipulation(out int toolId, ManipulationArgs manipulationArgs, ManipulationEventArgs pointerArgs, object sender, Action afterManipulationEnded = null)
        {
            // AvailableInstances of 0 means disabled; a positive value means a fixed pool and a
            // negative value means unlimited.
            if (!manipulationArgs.ToolConfiguration.Active || manipulationArgs.ToolConfiguration.AvailableInstances == 0)
            {
                Debug.LogWarning(
                    $"Tool {manipulationArgs.ToolConfiguration} is disabled and can not be used for manipulation!");
                toolId = -1;
                return false;
            }

            IManipulationTool tool;

            // find a tool we can use
            if (manipulationArgs.ToolConfiguration.AvailableInstances > 0)
            {
                // define 'default' behavior of tool, which one to choose:
                //  if the same tool is currently in use, reuse it
                //  only if that is not the case, use the next unused tool
                //  if limit is reached, just don't use any tool at all
                var toolAlreadyInUse = false;
                IManipulationTool toolAlreadyInUseReference = null;

                // An active tool with the same configuration wins over the pool, so with a count
                // of 2 and one tool active, a second start reuses and restarts that tool while the
                // other pooled one stays unused.
                foreach (var activeTool in CurrentlyActiveTools.Values)
                {
                    if (activeTool.Configuration != manipulationArgs.ToolConfiguration) continue;

                    toolAlreadyInUse = true;
                    toolAlreadyInUseReference = activeTool;
                    break;
                }

                // With no matching active tool and an empty stack, the request is refused and
                // toolId is -1.
                if (_toolsPool[manipulationArgs.ToolConfiguration].Count == 0 && !toolAlreadyInUse)
                {
                    Debug.LogWarning(
                        $"The maximum mount of active instance for tool {manipulationArgs.ToolConfiguration} is already reached!");
                    toolId = -1;
                    return false;
                }

                if (toolAlreadyInUse)
                {
                    tool = toolAlreadyInUseReference;
                }
                else
                {
                    tool = _toolsPool[manipulationArgs.ToolConfiguration].Pop();
                }
            }
            // infinite tools are allowed, so just create a new one
            else
            {
                // Unlimited tools are never pooled; EndManipulation drops them after use.
                tool = (IManipulationTool)Activator.CreateInstance(manipulationArgs.ToolConfiguration.ToolType, new object[] { manipulationArgs.ToolConfiguration });
            }

            // alright, we have either reserved a tool or got a new one
            if (!CurrentlyActiveTools.Values.Contains(tool))
            {
                // A reused tool is already registered, and adding its ID again would throw.
                CurrentlyActiveTools.Add(tool.ToolID, tool);
            }

            _afterManipulationEnded = afterManipulationEnded;

            foreach (var manipulatedObject in manipulationArgs.ManipulatedObjects.Where(mo => !_manipulatedObjects.Contains(mo.Transform)))
            {
                _manipulatedObjects.Add(manipulatedObject.Transform);
            }

            // Fires before the tool is started, so handlers see the tool with the state of its
            // previous session.
            BeforeManipulationStart?.Invoke(tool, pointerArgs);

            var constraint = (IManipulationConstraint)Activator.CreateInstance(manipulationArgs.ConstraintConfiguration.Type, manipulationArgs.ConstraintArgs);
            // The read-only wrapper shares _originalTransforms, so snapshots updated later are
            // visible to the tool.
            tool.StartManipulation(manipulationArgs.Widget, manipulationArgs.ManipulatedObjects, manipulationArgs.MultipleObjectBehaviorType, manipulationArgs.ReferenceSpace, manipulationArgs.ReferencePosition, manipulationArgs.LockedAxes, constraint, pointerArgs, new ReadOnlyDictionary<Transform, TransformInfo>(_originalTransforms), sender);

            // The ID is returned even when the tool's own start hook fails and the tool is not in
            // use.
            toolId = tool.ToolID;
            return true;
        }

        public void UpdateManipulation(int toolId, ManipulationEventArgs pointerEventArgs)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            CurrentlyActiveTools[toolId].UpdateManipulation(pointerEventArgs);
        }

        public void EndManipulation(int toolId)
        {
            if (!CurrentlyActiveTools.ContainsKey(toolId))
            {
                Debug.LogError($"No currently active tool with id {toolId} found!");
                return;
            }

            var tool = CurrentlyActiveTools[toolId];
            // Fires while the tool still holds its session state, before EndManipulation clears
            // it.
            BeforeManipulationEnd?.Invoke(tool);
            tool.EndManipulation();
            CurrentlyActiveTools.Remove(toolId);

            // if the tool was a limited one put it into the pool
            if (tool.Configuration.AvailableInstances > 0)
            {
                // Tools with a positive count go back on their stack for the next
                // StartManipulation.
                _toolsPool[tool.Configuration].Push(tool);
            }

            _afterManipulationEnded?.Invoke();
        }

        public void ResetAllManipulations(out List<TransformInfo> before, out List<TransformInfo> after)
        {
            before = new List<TransformInfo>();
            after = new List<TransformInfo>();

            // ToList copies the set because entries are removed during the loop.
            foreach (var manipulatedObject in _manipulatedObjects.ToList())
            {
                // maybe they got removed in between
                if (!manipulatedObject || !_originalTransforms.ContainsKey(manipulatedObject) ||
                    LockObjects.Contains(manipulatedObject)) continue;

                // Reaching here means the transform still exists by Unity's bool check, has a
                // snapshot and is not locked; skipped ones stay marked. before and after are
                // filled in the same order, so index i in both lists describes the same transform.
                before.Add((TransformInfo)manipulatedObject);
                _originalTransforms[manipulatedObject].Apply();
                after.Add((TransformInfo)manipulatedObject);
                _manipulatedObjects.Remove(manipulatedObject);
            }
        }

        public void MarkAsManipulated(List<TransformInfo> infos)
        {
            foreach (var info in infos)
            {
                // Already marked transforms are skipped, so the lists from ResetAllManipulations
                // can be passed back to mark those objects again.
                if (_manipulatedObjects.Contains(info.Transform)) continue;

                _manipulatedObjects.Add(info.Transform);
            }
        }
        #endregion Interface ICalriNiaManipulationService
    }
}
