using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Mediators;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.Services.HierarchyService;
using Zenject;
using UnityEngine.Events;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Cysharp.Threading.Tasks;

namespace CalriNia.ARES.Systems.Hierarchy
{
    /// <summary>
    /// Subscribes to Hierarchytree events and supervises the lifetime behaviours of the trees and their respective components.
    /// In case of CAD model imports in specific, it adds the confirmed model trees to the space tree.
    /// </summary>
    public class HierarchyTreeSupervisor : BaseCalnoDexMediator
    {
        [Inject] private SpaceManagerMediator _spaceManagerMediator;
        [SerializeField] private CADImportProgressHandler _cadImportProgressHandler;
        [SerializeField] private ObjectVisualizer _objectVisualizer;
        private ICalriNiaGeneralImportService _importerService;
        private IHierarchyService _hierarchyService;
        public TransformTreeUnityEvent OnTreeGenerated;
        public TransformTreeUnityEvent OnTreeDestroy;

        public SceneManagementMediator SceneManagementMediator;

        /// <summary>
        /// Services must be fetched before RegisterEvents, which uses both of them. The space tree
        /// is built only after the handlers are registered, so its AfterTreeInitialized event also
        /// reaches OnTreeGenerated. Being async void, the caller does not wait for the space tree.
        /// </summary>
        public override async void Initialize()
        {
            base.Initialize();
            InitializeService();
            RegisterEvents();
            
            await InitSpaceTree();
        }

        private void InitializeService()
        {
            //Get the services to access.
            _importerService = CalnoDex.GetService<ICalriNiaGeneralImportService>();
            _hierarchyService = CalnoDex.GetService<IHierarchyService>();
        }

        private async UniTask InitSpaceTree()
        {
            AresScene scene = SceneManagementMediator.SceneObjectRegistry.ActiveScene;
            // With no active scene, no space tree exists until an empty space is created.
            if (scene != null)
            {
                AresSpace aresSpace = scene.ActiveSpace;
                await CreateSpaceHierarchyTreeAsync(aresSpace);
            }
        }

        /// <summary>
        /// Registers all events that the script subscribes to.
        /// </summary>
        private void RegisterEvents()
        {
            //Add the mediator to the list of supervisors for the base trees
            _hierarchyService.Register(HierarchyStatus.AfterTreeInitialized, HierarchyService_TreeInitialized);
            //Remove the mediator when the listed tree is getting destroyed
            _hierarchyService.Register(HierarchyStatus.BeforeTreeDestroyed, HierarchyService_BeforeTreeDestroyed);
            //Subscribe to the event coming from the importer when the import is done with success
            _importerService.ImportCompletedSuccessfully += ImportService_ImportDone;

            SceneObjectRegistry sceneObjectRegistry = SceneManagementMediator.SceneObjectRegistry;

            // Delete the hierarchy tree of the model when the model is removed from the scene.
            SceneManagementMediator.BeforeModelDeleted += SceneManagementMediator_BeforeObjectDeleted;

            // Remove old space tree and generate a new one for the generated empty space.
            sceneObjectRegistry.EmptySpaceCreated += SceneRegistry_EmptySpaceCreated;

            // Remove Space tree when space is removed.
            sceneObjectRegistry.SpaceReset += SceneRegistry_SpaceReset;

            //Subscribe to the event that triggers when the import from CAD import is confirmed.
            _cadImportProgressHandler.ObjectImportConfirmed += CADImportProgressHandler_ObjectImportConfirmed;
        }

        /// <summary>
        /// Unsubscribes from all events that the script subscribes to.
        /// </summary>
        public void OnDestroy()
        {
            //Unsubscribe from the event coming from the importer
            if (_importerService != null)
            {
                _importerService.ImportCompletedSuccessfully -= ImportService_ImportDone;
            }

            // These guards are needed because OnDestroy can run before Initialize has assigned the
            // services or subscribed to anything.
            if (SceneManagementMediator != null)
            {
                //Do not generate hierarchy for the models without unsubscribing
                SceneManagementMediator.BeforeModelDeleted -= SceneManagementMediator_BeforeObjectDeleted;

                SceneObjectRegistry sceneObjectRegistry = SceneManagementMediator.SceneObjectRegistry;
                //Do not generate hierarchy for the space without unsubscribing

                sceneObjectRegistry.EmptySpaceCreated -= SceneRegistry_EmptySpaceCreated;
                sceneObjectRegistry.SpaceReset -= SceneRegistry_SpaceReset;
            }

            if (_cadImportProgressHandler != null)
            {
                //Do not generate hierarchy for the imported CAD model without unsubscribing
                _cadImportProgressHandler.ObjectImportConfirmed -= CADImportProgressHandler_ObjectImportConfirmed;
            }
        }

        /// <summary>
        /// Deletes the Model Hierarchy Tree when the model tree is removed.
        /// </summary>
        /// <param name="sender">Scene Management Mediator</param>
        /// <param name="sceneFileInfo">The object before it gets deleted.</param>
        private void SceneManagementMediator_BeforeObjectDeleted(object sender,
            SceneFileInfo sceneFileInfo)
        {
            List<HierarchyTreeElement> hierarchyTreeElements = _hierarchyService.GetAllElementsFromAllTrees();

            // Without elements or model data there is nothing to match against, so deletion is
            // skipped and only an error is logged.
            if (hierarchyTreeElements == null || sceneFileInfo == null || sceneFileInfo.LocalModelData == null)
            {
                CalnoDex.DebugLogError(
                    "Hierarchy service does not have registered hierarchy tree elements", this);
                return;
            }

            List<Transform> roots = sceneFileInfo.LocalModelData.Roots;

            // Every tree that holds an element whose model node is one of the model's roots is
            // found, since an import builds a tree for each root.
            List<HierarchyTree> modelTrees = hierarchyTreeElements.Where(treeElement => CheckRoots(roots, treeElement))
                .Select(treeElement => treeElement.HierarchyTree).Distinct().ToList();

            // A model with no tree is not treated as an error and only produces a warning.
            if (modelTrees.Count == 0)
            {
                CalnoDex.DebugLogWarning(
                    sceneFileInfo.LocalModelData.ImportArgs.File.DisplayName + " does not have a hierarchy tree.", this);
                return;
            }

            foreach (HierarchyTree modelTree in modelTrees)
            {
                _hierarchyService.DeleteTree(modelTree);
            }
        }

        /// <summary>
        /// Checks if an element belongs to the root game object that is in the roots. 
        /// </summary>
        /// <param name="roots">The roots of the model.</param>
        /// <param name="element">The element being compared.</param>
        private bool CheckRoots(List<Transform> roots, HierarchyTreeElement element)
        {
            // Elements without a model node can never belong to a model, so they are skipped
            // rather than matched against the roots.
            if (element == null || element.ModelNode == null)
            {
                return false;
            }

            return roots.Contains(element.ModelNode);
        }

        /// <summary>
        /// Calls the event that a tree has been destroyed.
        /// </summary>
        private void HierarchyService_BeforeTreeDestroyed(BaseTreeEventArgs args)
        {
            // This relays the service callback to the inspector-wired UnityEvent, passing the same
            // args.
            OnTreeDestroy.Invoke(args);
        }

        /// <summary>
        /// Calls the event that a tree has been initialized.
        /// </summary>
        private void HierarchyService_TreeInitialized(BaseTreeEventArgs args)
        {
            OnTreeGenerated.Invoke(args);
        }

        /// <summary>
        /// Creates a hierarchy tree for each root of the imported model.
        /// </summary>
        /// <param name="sender">The import service.</param>
        /// <param name="args">The import result with the generated gameobjects.</param>
        private async void ImportService_ImportDone(object sender, FileImportEventArgs args)
        {
            CalnoDex.DebugLog("Import completed successfully", this);

            // Trees are created one root at a time, each awaited before the next. An import with
            // no roots creates no tree.
            foreach (GameObject rootGameObj in args.RootGameObjects)
            {
                CalnoDex.DebugLog(
                    "Creating hierarchy tree for imported model...", this);
                await _hierarchyService.CreateTreeFromTransform(rootGameObj.transform, false);
            }
        }

        private async void SceneRegistry_EmptySpaceCreated(AresSpace aresSpace)
        {
            await CreateSpaceHierarchyTreeAsync(aresSpace);
        }

        private async UniTask CreateSpaceHierarchyTreeAsync(AresSpace aresSpace)
        {
            // Errors are logged here and not rethrown, because both callers are fire-and-forget
            // and no caller could observe them.
            try
            {
                // This waits with no timeout. If either flag never becomes true, the space tree is
                // never built and this task stays pending.
                await UniTask.WaitUntil(() => _spaceManagerMediator.IsInitialize && _objectVisualizer.IsInitialized);

                CalnoDex.DebugLog("Creating main hierarchy tree for Space...", this);

                Transform spaceTransform = aresSpace.gameObject.transform;
                // Unlike the model trees, the space tree is created with the second argument set
                // to true.
                await _hierarchyService.CreateTreeFromTransform(spaceTransform, true);
            }
            catch (Exception e)
            {
                CalnoDex.DebugLogError(e.Message, this);
            }
        }

        private void SceneRegistry_SpaceReset()
        {
            RemoveSpaceTree();
        }

        private void RemoveSpaceTree()
        {
            // This deletes whichever tree the service currently holds as the space root.
            HierarchyTree spaceTree = _hierarchyService.SpaceRootTree;
            _hierarchyService.DeleteTree(spaceTree);
        }

        /// <summary>
        /// Gets invoked from the event and adds the confirmed model tree to the space.
        /// </summary>
        private void CADImportProgressHandler_ObjectImportConfirmed(object sender, HierarchyTree hierarchyTree)
        {
            CalnoDex.DebugLog("Import confirmed.", this);
            // The tree comes straight from the CAD import handler and is handed on without any
            // check.
            _hierarchyService.AddModelTreeToSpace(hierarchyTree);
        }

        #region Data structures

        /// <summary>
        /// Event triggered when the trees are generated.
        /// </summary>
        [Serializable]
        public class TransformTreeUnityEvent : UnityEvent<BaseTreeEventArgs>
        {
            
        }
        
        #endregion
    }
}
