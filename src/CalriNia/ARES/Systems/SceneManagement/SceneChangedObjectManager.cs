/*
 * Tracks whether the scene has unsaved changes by watching ElementIsDirtyProperty. Initialize
 * subscribes to three sources: tree creation, which registers a dirty-flag listener per tree; the
 * end of each manipulation, which marks the manipulated elements dirty; and remote dirty-flag
 * updates. A dirty change from any of these sets HasDirtyObjects and raises SceneObjectHasChanged.
 * StopWatching and StartWatching mute only the local tree listener. Reset clears everything
 * without raising events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.Services.HierarchyService;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneChangedObjectManager
    {
        /// <summary>
        /// Injected by Zenject. Initialize reaches the synchronization mediator through this field,
        /// so injection must happen first.
        /// </summary>
        [Inject]
        private SpaceManagerMediator _spaceManagerMediator;
        private IHierarchyService _hierarchyService;
        private ICalriNiaManipulationService _manipulationService;

        public event EventHandler SceneObjectHasChanged;

        private bool _isSpaceLoading;
        private bool _hasChanged;

        public bool HasDirtyObjects => _hasChanged;

        private MultiUser.HierarchySync.HierarchySynchronizationMediator _hierarchySynchronizationMediator =>
            _spaceManagerMediator.HierarchySynchronizationMediator;

        public void Initialize()
        {
            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
            _hierarchyService.Register(HierarchyStatus.Initialized, HierarchyService_HierarchyTreeCreated);
            _manipulationService = CalnoDex.GetService<ICalriNiaManipulationService>();
            _manipulationService.BeforeManipulationEnd += ManipulationService_ManipulationEnded;
            _hierarchySynchronizationMediator.RemoteHierarchyElementPropertyUpdateApplied +=
                HierarchySynchronizationMediator_RemotePropertyUpdated;
        }

        private void HierarchySynchronizationMediator_RemotePropertyUpdated(Type changedPropertyType,
            bool logsUserAction)
        {
            // Remote updates to other property types are ignored. This path does not check
            // _isSpaceLoading, so remote dirty updates count even while watching is stopped.
            if (changedPropertyType != typeof(ElementIsDirtyProperty)) return;
            _hasChanged = true;
            OnObjectHasChanged();
        }

        public void StopWatching()
        {
            _isSpaceLoading = true;
        }

        public void StartWatching()
        {
            _isSpaceLoading = false;
        }

        public void Reset()
        {
            _hasChanged = false;
            // Passing false for invokeChange clears every flag without raising OnPropertyChanged.
            ElementIsDirtyProperty.CleanAllDirtyElements(false, false);
        }

        public List<ModelTransformUpdateInfo> GetAllChangedTransformsWithRoots()
        {
            var changedTransformsPerModelLookup =
                new Dictionary<Transform, ModelTransformUpdateInfo>(ElementIsDirtyProperty.AllDirtyElements.Count);

            foreach (var changedObject in ElementIsDirtyProperty.AllDirtyElements)
            {
                // Get transform of changed object
                var changedGameObjectTransform = changedObject.ModelNode;
                // Get root of linked model
                var linkedModelRoot = changedObject.HierarchyTree.HierarchyNodes[0].ModelNode;


                if (!changedTransformsPerModelLookup.ContainsKey(linkedModelRoot))
                {
                    // Lazy loading of lists per root game objects
                    var modelTransformUpdateInfo = new ModelTransformUpdateInfo
                    {
                        Root = linkedModelRoot
                    };
                    changedTransformsPerModelLookup[linkedModelRoot] = modelTransformUpdateInfo;
                }

                changedTransformsPerModelLookup[linkedModelRoot].AddTransformChange(changedGameObjectTransform);
            }

            return changedTransformsPerModelLookup.Values.ToList();
        }

        private void HierarchyService_HierarchyTreeCreated(BaseTreeEventArgs treeArgs)
        {
            // Applies only to trees created after Initialize has registered this callback.
            treeArgs.HierarchyTree.RegisterProperty<ElementIsDirtyProperty>(HierarchyTree_DirtyPropertyChanged);
        }

        private void HierarchyTree_DirtyPropertyChanged(object sender,
            PropertyMultipleEventArgs propertyArgs)
        {
            // Local dirty changes made between StopWatching and StartWatching leave _hasChanged
            // untouched.
            if (_isSpaceLoading) return;
            _hasChanged = true;
            OnObjectHasChanged();
        }

        private void OnObjectHasChanged()
        {
            SceneObjectHasChanged?.Invoke(this, EventArgs.Empty);
        }

        private void ManipulationService_ManipulationEnded(IManipulationTool toolInstance)
        {
            // Fetched once, then searched linearly for each manipulated object by matching
            // ModelNode to its Transform.
            var allTreeElements = _hierarchyService.GetAllElementsFromAllTrees();
            foreach (var manipulatedObject in toolInstance.ManipulatedObjects)
            {
                var treeElem = allTreeElements.FirstOrDefault(treeElem =>
                    treeElem.ModelNode == manipulatedObject.Transform);
                ElementIsDirtyProperty dirtyProperty = treeElem?.GetProperty<ElementIsDirtyProperty>();
                // Objects with no matching element, or with an element that lacks the dirty
                // property, are skipped.
                if (dirtyProperty != null)
                {
                    // Uses the setter, so OnPropertyChanged fires unless the element is already
                    // dirty.
                    dirtyProperty.Value = true;
                }
            }
        }
    }
}
