/*
 * Drives visualization of hierarchy trees. Initialize resolves the selection and hierarchy
 * services, creates one mode per configured property type plus a standard mode, and builds the
 * no-mode-specific visualizers. Each tree that finishes initializing is queued as a work package.
 * An endless coroutine then takes packages one at a time: it counts the materials on the tree's
 * renderers, subscribes to property changes, and initializes the standard mode and then the
 * property modes. Property batches go to the standard mode first and then to the mode for their
 * type. Shared dictionaries track root materials, their instances and usage counts so they can be
 * destroyed when a tree goes away.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Utilities.CoroutineUtils;
using Cysharp.Threading.Tasks;
using CalriNia.Services.ApplicationSettingsProvider;
using UnityEngine;
using HierarchyTree = CalriNia.Services.HierarchyService.HierarchyTree;
using HierarchyTreeElement = CalriNia.Services.HierarchyService.HierarchyTreeElement;
using HierarchyTreeType = CalriNia.Services.HierarchyService.HierarchyTreeType;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Utilities;

namespace CalriNia.ARES.Systems.ObjectInteraction.Visualization
{
    public class ObjectVisualizer : BaseCalnoDexMediator
    {
        [SerializeField]
        private VisualizationProfile _visualizationProfile;

        [SerializeField]
        private SettingsIOMediator _settingsIOMediator;

        [SerializeField, Header("Debugging")]
        private List<Transform> selectedObjects;

        [SerializeField]
        private List<Transform> ancestorSelectedObjects;

        [SerializeField]
        private List<Transform> previewSelectedObjects;

        [SerializeField]
        private List<Transform> previewUnselectedObjects;

        [SerializeField]
        private List<Transform> activeObjects;

        [SerializeField]
        private List<Transform> inactiveObjects;

        [SerializeField]
        private List<Transform> lockObjects;

        [SerializeField]
        private List<Transform> unlockObjects;

        [SerializeField]
        private List<Transform> pinnedObjects;

        [SerializeField]
        private List<Transform> unpinnedObjects;

        private ICalriNiaSelectionService _selectionService;
        private IHierarchyService _hierarchyService;

        public ICalriNiaVisualizationMode StandardMode
        {
            get { return _standardMode; }
        }
        /// <summary>
        /// Holds, per processed tree, the distinct non-null shared materials found on its roots'
        /// renderers. It is written in GetRootsAndSetRootMaterials and read in
        /// OnBeforeTreeDestroyed.
        /// </summary>
        public Dictionary<HierarchyTree, HashSet<Material>> RootMaterials
        {
            get { return _rootMaterials; }
        }

        /// <summary>
        /// Counts how many shared-material slots reference each material, so a renderer that uses
        /// one material in two slots adds 2. Instances registered through RegisterMaterialInstance
        /// start at 0.
        /// </summary>
        public Dictionary<Material, int> MaterialWithUsedRendererCount
        {
            get { return _materialWithUsedRendererCount; }
        }

        /// <summary>
        /// Maps instance material to root material
        /// </summary>
        public Dictionary<Material, Material> InstanceMaterialToRootMaterialMap
        {
            get { return _instanceMaterialToRootMaterialMap; }
        }

        /// <summary>
        /// Maps root material to instance materials
        /// </summary>
        public Dictionary<Material, HashSet<Material>> RootMaterialToInstancedMaterialsMap
        {
            get { return _rootMaterialToInstancedMaterialsMap; }
        }

        /// <summary>
        /// Maps renderer to array containing the root material in index 0, and all (regardless of mode) instance materials afterwards at further indices
        /// </summary>
        public Dictionary<Renderer, Material[]> RendererToRootMaterialMap
        {
            get { return _rendererToRootMaterialMap; }
        }

        /// <summary>
        /// Receives every changed property regardless of type and is created after all property
        /// modes.
        /// </summary>
        private ICalriNiaVisualizationMode _standardMode;

        /// <summary>
        /// Keyed by property type; a later profile entry with the same property type replaces the
        /// earlier mode instance.
        /// </summary>
        private Dictionary<Type, ICalriNiaVisualizationMode> _propertyModes;

        /// <summary>
        /// Keyed by each visualizer's own Type value, which SetValueToNoModeSpecificVisualizer
        /// matches against typeof(T).
        /// </summary>
        private Dictionary<Type, INoModeSpecificVisualizer> _noModeSpecificVisualizers;

        public VisualizationProfile VisualizationProfile
        {
            get { return _visualizationProfile; }
        }

        /// <summary>
        /// Raised once per queued tree, with that tree's root transforms, after the standard mode
        /// and every property mode have been initialized for it.
        /// </summary>
        public event EventHandler<List<Transform>> OnModeInitializationFinished;

        /// <summary>
        /// OnTreeInitialized fills this queue, and the UpdateStates coroutine is its only reader.
        /// </summary>
        private readonly ConcurrentQueue<ObjectVisualizerWorkPackage> _progressQueue = new ConcurrentQueue<ObjectVisualizerWorkPackage>();

        private readonly Dictionary<HierarchyTree, HashSet<Material>> _rootMaterials = new Dictionary<HierarchyTree, HashSet<Material>>();

        private readonly Dictionary<Material, int> _materialWithUsedRendererCount = new Dictionary<Material, int>();
        /// <summary>
        /// Maps instance material to root material
        /// </summary>
        private readonly Dictionary<Material, Material> _instanceMaterialToRootMaterialMap = new Dictionary<Material, Material>();
        /// <summary>
        /// Maps root material to instance materials
        /// </summary>
        private readonly Dictionary<Material, HashSet<Material>> _rootMaterialToInstancedMaterialsMap = new Dictionary<Material, HashSet<Material>>();
        /// <summary>
        /// Maps renderer to array containing the root material in index 0, and all (regardless of mode) instance materials afterwards at further indices
        /// </summary>
        private readonly Dictionary<Renderer, Material[]> _rendererToRootMaterialMap = new Dictionary<Renderer, Material[]>();

        /// <summary>
        /// Stays false when either service cannot be obtained, because Initialize returns before
        /// creating the modes or starting the coroutine.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public override void Initialize()
        {
            base.Initialize();

            // If the selection service succeeds and the hierarchy service fails, the preview
            // subscription made in InitializeSelectionService stays in place.
            if (!InitializeDependencies())
            {
                Debug.LogError("Could not initialize all dependencies!", this);
                return;
            }

            // The modes must exist before the coroutine starts, because UpdateStates and the
            // property handlers dereference _standardMode and _propertyModes without checks.
            InitializePropertyModes();
            InitializeNoModeVisualizer();

            ToggleSelectionShader(true);
            
            // Starts the queue-processing loop, which runs for the lifetime of this object.
            CalnoDex.RemoteStartCoroutine(UpdateStates());

            IsInitialized = true;
        }

        /// <summary>
        /// Return all materials that are currently used in visualized renderers.
        /// </summary>
        public IEnumerable<Material> GetAllUsedMaterials()
        {
            // The (bool) cast uses Unity's object truthiness, so destroyed materials are skipped
            // even while their entry remains. For example, counts {A:2, B:0} yield only A.
            return _materialWithUsedRendererCount.Where(kvp => kvp.Value > 0 && (bool)kvp.Key).Select(kvp => kvp.Key);
        }

        public IEnumerable<Material> GetAllCurrentMaterials()
        {
            // Unlike GetAllUsedMaterials, this also returns materials with a count of zero and
            // destroyed entries.
            return _materialWithUsedRendererCount.Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Typed will be casted to requested type in noModeSpecific visualizer setup and error will be thrown if not valid
        /// </summary>
        /// <param name="setupValue">Typed parameter that is passed to the NoModeSpecific visualizer setup method</param>
        public void SetValueToNoModeSpecificVisualizer<T>(T setupValue, bool checkUpdate = true)
        {
            // The lookup uses the exact static type T inferred at the call site, so a value typed
            // as a subclass does not reach a visualizer keyed by its base type.
            Type type = typeof(T);
            if (!_noModeSpecificVisualizers.ContainsKey(type))
            {
                Debug.LogWarning("No mode specific visualizer set with this generic setup value type");
                return;
            }

            // If the registered visualizer does not implement the generic interface for T, the
            // call does nothing and logs nothing.
            if (_noModeSpecificVisualizers[type] is INoModeSpecificVisualizer<T> setupable)
            {
                setupable.Setup(setupValue, checkUpdate);
            }
        }

        /// <summary>
        /// Call this in your visualmode implementation when you instantiate a new material to prevent memory leak
        /// by returning null materials
        /// </summary>
        /// <param name="rootMaterial">The root material the instance was created from</param>
        /// <param name="instance"></param>
        public void RegisterMaterialInstance(Material rootMaterial, Material instance)
        {
            // A new instance starts at zero uses, and registering it again keeps its existing
            // count.
            if (!MaterialWithUsedRendererCount.ContainsKey(instance))
            {
                MaterialWithUsedRendererCount[instance] = 0;
            }
            // Overwrites any earlier root mapping for this instance.
            InstanceMaterialToRootMaterialMap[instance] = rootMaterial;

            if (!RootMaterialToInstancedMaterialsMap.ContainsKey(rootMaterial))
            {
                RootMaterialToInstancedMaterialsMap[rootMaterial] = new HashSet<Material>();
            }
            // Because the HashSet ignores duplicates, registering the same pair again has no
            // further effect.
            RootMaterialToInstancedMaterialsMap[rootMaterial].Add(instance);
        }

        public void RegisterRendererSharedMaterials(Renderer renderer, Material[] materials)
        {
            // Stores the array reference as given and replaces any earlier entry.
            // OnBeforeTreeDestroyed removes entries for a tree's renderers.
            RendererToRootMaterialMap[renderer] = materials;
        }

        private bool InitializeDependencies()
        {
            // The && operator short-circuits, so the hierarchy service is never requested when the
            // selection service is missing.
            return InitializeSelectionService() && InitializeHierarchyService();
        }

        private bool InitializeSelectionService()
        {
            _selectionService = CalnoDex.GetService<ICalriNiaSelectionService>(null, true);

            if (_selectionService == null)
            {
                Debug.LogError("Could not get SelectionService!", this);
                return false;
            }

            _selectionService.PreviewUpdatedEvent += OnPreviewUpdated;

            return true;
        }

        public void ToggleSelectionShader(bool active)
        {
            VisualizationModeSetup.ToggleSelection(active);
        }

        private bool InitializeHierarchyService()
        {
            _hierarchyService = CalnoDex.GetService<CalriNia.VeldeLin.Core.Services.IHierarchyService>(null, true);

            if (_hierarchyService == null)
            {
                Debug.LogError("Could not get HierarchyService!", this);
                return false;
            }
                
            // Trees of every type arrive here; OnTreeInitialized decides whether to queue them or
            // only subscribe to them.
            _hierarchyService.Register(HierarchyStatus.InitializationFinished, OnTreeInitialized);
            _hierarchyService.Register(HierarchyStatus.BeforeDestroyed, OnBeforeTreeDestroyed);
            return true;
        }

        private void InitializePropertyModes()
        {
            _propertyModes = new Dictionary<Type, ICalriNiaVisualizationMode>(VisualizationProfile.VisualizeModes.Count);
            for (int i = 0; i < VisualizationProfile.VisualizeModes.Count; i++)
            {
                PropertyVisualizationMode mode = VisualizationProfile.VisualizeModes[i];
                // NOTE: No pooling of modes. So simply add the modes to the object.
                _propertyModes[mode.Property.Type] = Activator.CreateInstance(mode.Mode, i, mode.Profile, this) as ICalriNiaVisualizationMode;
                // Each mode receives FinishedSelectionPreview once at creation, the same call
                // OnPreviewUpdated makes when a preview ends.
                _propertyModes[mode.Property.Type].FinishedSelectionPreview();
            }

            // The standard mode's priority is the number of property modes. With three property
            // modes at indices 0, 1 and 2, the standard mode gets 3.
            _standardMode =
                (ICalriNiaVisualizationMode)Activator.CreateInstance(VisualizationProfile.StandardMode.Mode, VisualizationProfile.VisualizeModes.Count,
                    VisualizationProfile.StandardMode.Profile, this);
            _standardMode.FinishedSelectionPreview();
        }

        private void InitializeNoModeVisualizer()
        {
            _noModeSpecificVisualizers = new Dictionary<Type, INoModeSpecificVisualizer>(VisualizationProfile.NoModeSpecificVisualizer.Count);
            foreach (NoModeSpecificVisualizerSetupContainer setUp in VisualizationProfile.NoModeSpecificVisualizer)
            {
                SystemType type = setUp.VisualizerType;
                object[] args = { this };
                // Each visualizer type needs a constructor whose only argument is this
                // ObjectVisualizer.
                INoModeSpecificVisualizer visualizer = Activator.CreateInstance(type, args) as INoModeSpecificVisualizer;
                // A second visualizer reporting the same Type replaces the first.
                _noModeSpecificVisualizers[visualizer.Type] = visualizer;
            }
        }

        /// <summary>
        /// Remote-entity trees and trees the coroutine has not yet processed have no RootMaterials
        /// entry, so this handler skips them.
        /// </summary>
        private void OnBeforeTreeDestroyed(BaseTreeEventArgs args)
        {
            var hierarchyTree = args.HierarchyTree;
            if (!RootMaterials.TryGetValue(hierarchyTree, out HashSet<Material> rootMaterials))
                return;

            // Remove root renderers
            foreach (var root in args.Roots)
            {
                // Passing true includes inactive children, which matches how the renderers were
                // gathered when the tree was counted.
                var rootRenderers = root.ModelNode.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer rootRenderer in rootRenderers)
                    RendererToRootMaterialMap.Remove(rootRenderer);
            }

            // Release each material
            foreach (Material material in rootMaterials)
            {
                // Only the root material's textures are destroyed; the root material itself is
                // only dropped from the maps below.
                ReleaseAllTextures(material);

                // A root with no registered instances produces an empty queue, so the loop below
                // does not run.
                var materialsToCheck = new Queue<Material>(RootMaterialToInstancedMaterialsMap.TryGetValue(material, out HashSet<Material> instances) ? instances : Enumerable.Empty<Material>());
                while (materialsToCheck.Count > 0)
                {
                    var instancedMaterial = materialsToCheck.Dequeue();

                    MaterialWithUsedRendererCount.Remove(instancedMaterial);
                    InstanceMaterialToRootMaterialMap.Remove(instancedMaterial);
                    // Each instance is destroyed after its bookkeeping entries are removed, so
                    // GetAllCurrentMaterials no longer reports it.
                    Destroy(instancedMaterial);
                }

                RootMaterialToInstancedMaterialsMap.Remove(material);
                MaterialWithUsedRendererCount.Remove(material);
            }
        }

        private void ReleaseAllTextures(Material material)
        {
            // Destroy all textures
            int[] texPropIDs = material.GetTexturePropertyNameIDs();
            foreach (int texPropID in texPropIDs)
            {
                var texture = material.GetTexture(texPropID);
                // Skips texture slots with nothing assigned.
                if (texture != null)
                    Destroy(texture);
            }
        }

        private void OnTreeInitialized(BaseTreeEventArgs args)
        {
            HierarchyTree hierarchyTree = args.HierarchyTree;

            // Remote-entity trees are only subscribed to property changes. They get no material
            // counting and no mode initialization, and they never raise
            // OnModeInitializationFinished.
            if (args.HierarchyTree.HierarchyTreeType == HierarchyTreeType.RemoteEntity)
            {
                hierarchyTree.RegisterProperty<IHierarchyElementProperty>(Tree_PropertiesChanged);
                return;
            }

            var workPackage = new ObjectVisualizerWorkPackage(args);
            // The heavy work is deferred to the UpdateStates coroutine, which spreads it over
            // frames.
            _progressQueue.Enqueue(workPackage);
        }

        /// <summary>
        /// Collects the root transforms and counts material use. For example, two renderers that
        /// share material M raise M's count by 2, while this tree's set holds M once.
        /// </summary>
        private List<Transform> GetRootsAndSetRootMaterials(BaseTreeEventArgs args)
        {
            HierarchyTree hierarchyTree = args.HierarchyTree;

            //retrieves the objects that should be colored
            List<Transform> roots = new List<Transform>();
            var rootMaterials = new HashSet<Material>();
            foreach (HierarchyTreeElement root in args.Roots)
            {
                roots.Add(root.ModelNode);

                var rootRenderers = root.ModelNode.GetComponentsInChildren<Renderer>(true);
                foreach (Renderer rootRenderer in rootRenderers)
                {
                    var rootSharedMaterials = rootRenderer.sharedMaterials;
                    foreach (var mat in rootSharedMaterials)
                    {
                        // Unity's null check skips both empty slots and destroyed materials.
                        if (!mat)
                            continue;

                        if (!MaterialWithUsedRendererCount.ContainsKey(mat))
                        {
                            MaterialWithUsedRendererCount[mat] = 0;
                        }

                        MaterialWithUsedRendererCount[mat]++;

                        if (!rootMaterials.Contains(mat))
                        {
                            rootMaterials.Add(mat);
                        }
                    }
                }
            }
            // Replaces any set stored earlier for the same tree.
            RootMaterials[hierarchyTree] = rootMaterials;

            return roots;
        }

        /// <summary>
        /// The event signature requires a void handler, so the event raiser never sees the task or
        /// any exception from it.
        /// </summary>
        private async void Tree_PropertiesChanged(object sender, PropertyMultipleEventArgs e)
        {
            await UpdatePropertiesAsync(sender, e);
        }

        public event Action<HierarchyTree> OnTreeOnPropertiesChanged;
        private async UniTask UpdatePropertiesAsync(object sender, PropertyMultipleEventArgs e)
        {
            // A null or empty batch returns before any mode runs or the event is raised.
            if (e.ResultProperties == null || e.ResultProperties.Count == 0)
            {
                return;
            }

            foreach (var propertyEvent in e.ResultProperties)
            {
                // The standard mode runs on every property before the type-specific mode, so the
                // type-specific mode's result is applied last.
                _standardMode.ApplyVisualizationMode(propertyEvent.Result);
            }

            //every property of the event is of the same type, so we only need to check once
            Type type = e.ResultProperties[0].Result.GetType();
            if (_propertyModes.ContainsKey(type))
            {
                foreach (var propertyEvent in e.ResultProperties)
                {
                    _propertyModes[type].ApplyVisualizationMode(propertyEvent.Result);    
                }
            }

            //this Yield is used to make sure that the properties and hierarchyNodes were actually set/updated and are ready for usage
            await UniTask.Yield();

            // Subscribers are notified only when the sender is a HierarchyTree, and only after one
            // yielded frame.
            if (sender is HierarchyTree tree)
            {
                OnTreeOnPropertiesChanged?.Invoke(tree);
            }

        }

        #region SelectionPreview

        private void OnPreviewUpdated(object sender, SelectionPreviewEventData eventData)
        {
            // Any primitive other than End counts as an update to the running preview.
            bool endPreview = eventData.PreviewPrimitive == SelectionPreviewPrimitive.End;
            
            // Property modes are handled before the standard mode, and modes that do not support
            // previews are skipped.
            foreach (Type previewType in _propertyModes.Keys)
            {
                var visualizationMode = _propertyModes[previewType];
                if (!visualizationMode.SupportSelectionPreview)
                    continue;

                if (endPreview)
                    visualizationMode.FinishedSelectionPreview();
                else
                    visualizationMode.UpdateSelectionPreview(eventData, VisualizationProfile.PreviewColorForSelection);
            }

            // This return affects only the standard mode; the property modes have already been
            // handled.
            if (!_standardMode.SupportSelectionPreview)
                return;

            if (endPreview)
                _standardMode.FinishedSelectionPreview();
            else
                _standardMode.UpdateSelectionPreview(eventData, VisualizationProfile.PreviewColorForSelection);
        }

        #endregion

        #region StateProcessing

        /// <summary>
        /// Handles one package at a time, in arrival order. Each yield return null waits one frame,
        /// which keeps an idle queue from blocking.
        /// </summary>
        private IEnumerator UpdateStates()
        {
            while (true)
            {
                if (_progressQueue.Count < 1)
                {
                    yield return null;
                    continue;
                }

                ObjectVisualizerWorkPackage package;
                // Covers the case where the count check passed but the dequeue still finds
                // nothing.
                if (!_progressQueue.TryDequeue(out package))
                {
                    yield return null;
                    continue;
                }

                package.Roots = GetRootsAndSetRootMaterials(package.Args);
                package.Args.HierarchyTree.RegisterProperty<IHierarchyElementProperty>(Tree_PropertiesChanged);

                package.State = InitState.TreeRegistered;
                // Yields a frame only when FPSTimer.HasTimeForMaxFPSElapsed returns true;
                // otherwise the work continues in the same frame.
                if (FPSTimer.HasTimeForMaxFPSElapsed())
                {
                    yield return null;
                }
                // The standard mode is initialized before any property mode for this tree.
                yield return InitializeStandardMode(package);

                if (FPSTimer.HasTimeForMaxFPSElapsed())
                {
                    yield return null;
                }
                foreach (var item in _propertyModes)
                {
                    // This return value is not yielded, unlike the standard mode's result in
                    // InitializeStandardMode.
                    item.Value.InitializeMode(package.Args);
                    if (FPSTimer.HasTimeForMaxFPSElapsed())
                    {
                        yield return null;
                    }
                }
                package.State = InitState.InitializationFinished;
                if (FPSTimer.HasTimeForMaxFPSElapsed())
                {
                    yield return null;
                }

                // notify initialization finished
                if (package.Roots != null)
                {
                    // Raised after the state reaches InitializationFinished, so listeners see a
                    // fully initialized tree.
                    OnModeInitializationFinished?.Invoke(this, package.Roots);
                }

                package = null;
            }
        }

        /// <summary>
        /// Wraps the mode's initialization so the package state moves to StandardModeInitialized
        /// only once it has been yielded through.
        /// </summary>
        private IEnumerator InitializeStandardMode(ObjectVisualizerWorkPackage package)
        {
            yield return _standardMode.InitializeMode(package.Args);
            package.State = InitState.StandardModeInitialized;
        }


        #endregion
    }

    /// <summary>
    /// The stages run in this order for each queued tree. TreeInitialized, as the first member, is
    /// the default value of a new package.
    /// </summary>
    public enum InitState
    {
        TreeInitialized,
        TreeRegistered,
        StandardModeInitialized,
        InitializationFinished
    }

    /// <summary>
    /// Describes one queued tree: the event arguments it came from, its progress, and the roots
    /// that UpdateStates fills in.
    /// </summary>
    public class ObjectVisualizerWorkPackage
    {
        public InitState State;
        public readonly BaseTreeEventArgs Args;
        public List<Transform> Roots;

        public ObjectVisualizerWorkPackage(BaseTreeEventArgs args)
        {
            Args = args;
        }
    }

    #region ModeSetup

    /// <summary>
    /// Serialized pairing of a mode type and its profile. The inspector restricts the type to
    /// ICalriNiaVisualizationMode implementations, and it is created by Activator with (priority,
    /// profile, visualizer).
    /// </summary>
    [System.Serializable]
    public class BaseVisualizationMode
    {
        [Implements(typeof(ICalriNiaVisualizationMode), TypeGrouping.ByNamespaceFlat)]
        [SerializeField]
        private SystemType _mode;

        [SerializeField]
        private VisualizationModeProfile _profile;

        public SystemType Mode
        {
            get { return _mode; }
        }

        public VisualizationModeProfile Profile
        {
            get { return _profile; }
        }
    }

    #endregion
}
