/*
 * Sets up a Zenject container for one scene. Inspector-assigned scene objects are bound as
 * existing instances, plain classes are bound so the container constructs them, and prefabs are
 * bound so the container instantiates copies. InstallBindings first installs the signal bus, then
 * app-wide services, then per-tool groups through the private helpers, and finally the remaining
 * mediators, licensing, broadcasting and prefab-backed managers. Some view models are not bound
 * but are queued so the container fills their dependencies. Three of them are deinitialized again
 * in OnDestroy.
 */
using CalriNia.ARES;
using CalriNia.ARES.Input;
using CalriNia.ARES.Pro.AssemblyExtension;
using CalriNia.Ares.Pro.Omniverse;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.ARES.Runtime.Systems.ObjectAnimation;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.ARES.Systems.Localization;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.ObjectInteraction.Visualization;
using CalriNia.ARES.Systems.QuickAccess;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.SpatialAwareness.ImageTracking;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.ARES.Systems.VersionChecker;
using CalriNia.ARES.Systems.MultiUser.FileSharing;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.MultiUser.SessionHandler.Ui.SessionHandler;
using CalriNia.ARES.Systems.CollisionTools;
using CalriNia.ARES.Systems.Keyboards;
using CalriNia.ARES.Systems.Metadata.DataBinding;
using CalriNia.ARES.OdinSerializer;
using CalriNia.ARES.Systems.Ui.WelcomePanel;
using CalriNia.ARES.Systems.WelcomePanel;
using CalriNia.ARES.Systems.ApplicationSettings;
using CalriNia.ARES.Systems.CommandLineArgumentParsing;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Licensing;
using CalriNia.Space.Licensing.Reprise;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.ApplicationSettingsProvider;
using CalriNia.Services.GeneralCloudService;
using CalriNia.Services.GeneralImportService;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MetadataProviderService;
using CalriNia.Services.MultiUser;
using CalriNia.Services.ObjectInteractionService;
using CalriNia.Services.UserActionsHistoryService;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

public class SceneMonoInstaller : MonoInstaller
{
    /// <summary>
    /// FormerlySerializedAs keeps the reference already stored in the scene under the old field
    /// name, so renaming this field again without the attribute would clear the inspector
    /// assignment.
    /// </summary>
    [FormerlySerializedAs("meshCollisionVisualMediator")] public MeshCollisionVisualMediator MeshCollisionVisualMediator;
    public HandCollisionPanelGUIMediator HandCollisionPanelGUIMediator;
    public HandRejectionMediator HandRejectionMediator;
    public RenderPipelineRuntimeController RenderPipelineRuntimeController;

    [Header("Mediators")]
    public CommandLineArgsMediator CommandLineMediator;
    public SettingsIOMediator SettingsIOMediator;
    public SettingsManager SettingsManager;
    public WelcomeModel WelcomeModel;
    public SceneManagementMediator SceneManagementMediator;
    public SceneViewManager SceneViewManager;
    public SpaceManagerMediator SpaceManagerMediator;
    public StackToolMediator StackToolsMediator;
    public StackToolSynchronisation StackToolSynchronisation;
    public ComparingToolMediator ComparisonToolMediator;
    public ComparingToolSynchronisation ComparingToolSynchronisation;
    public AnnotationMediator AnnotationMediator;
    public AnnotationSynchronisationMediator AnnotationSynchronisationMediator;
    public AnnotationToolSettingsViewModel AnnotationToolSettingsViewModel;
    public CrossSectionPanelMediator CrossSectionPanelMediator;
    public CrossSectionWidgetMediator CrossSectionWidgetMediator;
    public HandCapturePanelGUIMediator HandCapturePanelGUIMediator;
    public HandCaptureSynchronisationMediator HandCaptureSynchronisationMediator;
    public HandMenubarMediator HandMenubarMediator;
    public MeasurementSynchronisationMediator MeasurementSynchronisationMediator;
    public MeasurementPanelMediator MeasurementPanelMediator;
    public LicensingService LicensingManagement;
    public LicenseMenuManager LicenseMenuManager;
    public SessionWindowHandler SessionWindowHandler;
    public SkyboxMediator SkyboxMediator;
    public FlyCameraNavigationMediator FlyCameraNavigationMediator;
    public FileSharingMediator FileSharingMediator;
    public SelectionPanelMediator SelectionPanelMediator;
    public ImageTrackingHandler ImageTrackingHandler;
	public RealignmentMediator RealignmentMediator;
    public CADImportProgressHandler CADImportProgressHandler;
    public ObjectVisualizer ObjectVisualizer;
    public QuickAccessMenuMediator QuickAccessMenuMediator;

    /// <summary>
    /// These are templates; the bindings below instantiate new copies from them rather than handing
    /// out the assets themselves.
    /// </summary>
    [Header("Prefabs")]
    public AresSpace AresSpacePrefab;
    public StackingPanel StackingPanelPrefab;
    public ComparingPanel ComparingPanelPrefab;
    public ComparingBoundBox ComparingBoxPrefab;

    /// <summary>
    /// The attribute carries over values serialized under the previous field name; the field itself
    /// is only used as the template for the NonLazy prefab binding in InstallBindings.
    /// </summary>
    [FormerlySerializedAs("FlexiblePartsControllerPrefab")] public FlexiblePartsManager FlexiblePartsManagerPrefab;
    public FlexiblePartsViewModel FlexiblePartsViewModel;


    [Header("ModelTracking")]
    public ModelTrackingMediator ModelTrackingMediator;


    [Header("Misc")]
    public ObjectInteractionStateHandler ObjectInteractionStateHandler;
    public VersionCheckerMediator VersionCheckerMediator;
    public VersionCheckerViewModel VersionCheckerViewModel;
    public ObjectAnimationsManager ObjectAnimationsManager;
    public LocalizationToolMediator LocalizationToolMediator;
    public HandControllerInputMediator HandControllerInputMediator;

    public FocusPlaneController FocusPlaneController;

    /// <summary>
    /// MetadataManagerPrefab is instantiated by the container, whereas MetadataModel and
    /// MetadataViewModel are existing scene objects bound and injected as they are.
    /// </summary>
    [Space(5f)] public MetadataManager MetadataManagerPrefab;
    public MetadataModel MetadataModel;
    public MetadataViewModel MetadataViewModel;

    /// <summary>
    /// Instantiated once at startup through the NonLazy binding at the end of InstallBindings.
    /// </summary>
    [Space(5f)] public AssemblyExtensionZenjectBindingTarget _assemblyManagerPrefab;

    [Space(5f)] public OmniverseConnectorLocator _omniverseConnectorLocator;

    public SessionSettingsPanelViewModel SessionSettingsPanelViewModel;

    public LicensingViewModel LicensingViewModel;
    public LicensingOverlayViewModel LicensingOverlayViewModel;

    public WelcomePanelViewModel WelcomePanelViewModel;
    public WelcomePanelMediator WelcomePanelMediator;

    /// <summary>
    /// Zenject calls this during the context's install phase, before any resolution happens. Call
    /// order matters only where one step depends on another, most clearly the signal bus needed by
    /// the signal declarations in the stacking and comparing helpers.
    /// </summary>
    public override void InstallBindings()
    {
        // Must stay first, because InstallStackingTool and InstallComparingTool declare signals
        // that rely on the SignalBus bindings this adds.
        SignalBusInstaller.Install(Container);
        InstallAppServices();

        Container.Bind<CommandLineArgsMediator>().FromInstance(CommandLineMediator);
        Container.Bind<HandControllerInputMediator>().FromInstance(HandControllerInputMediator).AsSingle();
        Container.Bind<LocalizationToolMediator >().FromInstance(LocalizationToolMediator);   

        InstallStackingTool();
        InstallComparingTool();

        // Built by the container with constructor injection, and shared as a single instance by
        // every consumer.
        Container.Bind<HandCaptureSerializer>().FromNew().AsSingle();

        InstallSceneManagement();

        VersionChecker();
        InstallAnnotationBinding();
        InstallCrossSectionTool();
        InstallMeasurementBinding();
        InstallHandCaptureBinding();
        InstallHierarchyBinding();
        InstallMetadataBinding();

        //App Services
        Container.Bind<SceneViewServices>().FromNew().AsSingle();
        Container.Bind<SceneViewManager>().FromInstance(SceneViewManager);
        Container.Bind<NetworkReferenceRegistry>().FromNew().AsSingle();
        Container.Bind<UserRegistry>().FromNew().AsSingle();
        Container.Bind<MultiUserModel>().FromNew().AsSingle();
        Container.Bind<SessionSettingsPanelViewModel>().FromInstance(SessionSettingsPanelViewModel).AsSingle();
        // The view model is both bound and queued, so its injected members are filled during the
        // container's injection phase even if nothing resolves it.
        Container.QueueForInject(SessionSettingsPanelViewModel);
        Container.Bind<SessionWindowHandler>().FromInstance(SessionWindowHandler);
        Container.Bind<VirtualKeyboard>().FromNew().AsSingle();
        Container.Bind<RenderPipelineRuntimeController>().FromInstance(RenderPipelineRuntimeController);

        //Licensing
        Container.Bind<VisionLibLicenseProvider>().AsSingle();

        Container.Bind<SettingsIOMediator>().FromInstance(SettingsIOMediator);
        Container.Bind<SettingsManager>().FromInstance(SettingsManager);
        Container.Bind<ObjectInteractionStateHandler>().FromInstance(ObjectInteractionStateHandler);
        Container.Bind<MeshCollisionVisualMediator>().FromInstance(MeshCollisionVisualMediator).AsSingle();
        Container.Bind<HandCollisionPanelGUIMediator>().FromInstance(HandCollisionPanelGUIMediator).AsSingle();
        Container.Bind<HandRejectionMediator>().FromInstance(HandRejectionMediator).AsSingle();
        // Only the interface is registered, so consumers must ask for IModelTrackingGuiEvents; a
        // request for ModelTrackingMediator itself is not satisfied by this binding.
        Container.Bind<IModelTrackingGuiEvents>().To<ModelTrackingMediator>().FromInstance(ModelTrackingMediator);

        Container.Bind<ObjectAnimationsManager>().FromInstance(ObjectAnimationsManager);

        // These view models are never bound, so no class can request them; queuing only injects
        // their dependencies, and OnDestroy deinitializes them.
        Container.QueueForInject(LicensingViewModel);
        Container.QueueForInject(LicensingOverlayViewModel);

        Container.Bind<RepriseLicenseManager>().FromNew().AsSingle();
        Container.Bind<LicensingModel>().FromNew().AsSingle();
        Container.Bind<RlmHostIdProvider>().FromNew().AsSingle();
        // The same scene instance is registered under two contracts: as LicensingService for
        // consumers, and as ITickable so Zenject's tick manager calls its Tick every frame.
        Container.Bind<LicensingService>().FromInstance(LicensingManagement).AsSingle();
        Container.Bind<ITickable>().To<LicensingService>().FromInstance(LicensingManagement);
        Container.Bind<LicenseMenuManager>().FromInstance(LicenseMenuManager);

        Container.Bind<SkyboxMediator>().FromInstance(SkyboxMediator);


        Container.Bind<FlyCameraNavigationMediator>().FromInstance(FlyCameraNavigationMediator);
        Container.Bind<FileSharingMediator>().FromInstance(FileSharingMediator);
        Container.Bind<SelectionPanelMediator>().FromInstance(SelectionPanelMediator);

        Container.Bind<ImageTrackingHandler>().FromInstance(ImageTrackingHandler);
		Container.Bind<RealignmentMediator>().FromInstance(RealignmentMediator);
        Container.Bind<CADImportProgressHandler>().FromInstance(CADImportProgressHandler);
        Container.Bind<ObjectVisualizer>().FromInstance(ObjectVisualizer);
        Container.Bind<QuickAccessMenuMediator>().FromInstance(QuickAccessMenuMediator);

        // NonLazy instantiates the prefab as soon as the container is built, not on first request,
        // so the manager exists before FlexiblePartsViewModel and others use it.
        Container.Bind<FlexiblePartsManager>().FromComponentInNewPrefab(FlexiblePartsManagerPrefab).AsSingle().NonLazy();
        Container.QueueForInject(FlexiblePartsViewModel);

        Container.Bind<FocusPlaneController>().FromInstance(FocusPlaneController);
        
        
        //broadcasting
        Container.Bind<OmniverseConnector>().FromMethod(ScriptableObject.CreateInstance<OmniverseConnector>).AsSingle().Lazy();
        // The locator prefab is instantiated at startup because of NonLazy; if it depends on
        // OmniverseConnector, that is when the connector gets created.
        Container.Bind<OmniverseConnectorLocator>().FromComponentInNewPrefab(_omniverseConnectorLocator).AsSingle().NonLazy();
        
        Container.Bind<AssemblyExtensionZenjectBindingTarget>().FromComponentInNewPrefab(_assemblyManagerPrefab).AsSingle().NonLazy();
    }

    /// <summary>
    /// Unity calls this when the installer component is destroyed. The null checks skip view models
    /// left unassigned in the inspector, and each Deinitialize matches an object this installer
    /// queued for injection.
    /// </summary>
    private void OnDestroy()
    {
        if (LicensingViewModel != null)
        {
            LicensingViewModel.Deinitialize();
        }

        if (LicensingOverlayViewModel != null)
        {
            LicensingOverlayViewModel.Deinitialize();
        }

        if (MetadataModel != null)
        {
            MetadataModel.Deinitialize();
        }
    }

    /// <summary>
    /// Each service is registered under its interface, so consumers depend only on the interface
    /// and the implementation can be changed by editing the To type. Instances are built on first
    /// resolve with their constructor dependencies injected.
    /// </summary>
    private void InstallAppServices()
    {
        //Services
        Container.Bind<ICalriNiaUserActionsHistoryService>().To<CalriNiaUserActionsHistoryService>().FromNew().AsSingle();
        // Bound by concrete type only, so consumers must request MultiUserService itself.
        Container.Bind<MultiUserService>().FromNew().AsSingle();
        Container.Bind<ICalriNiaGeneralImportService>().To<CalriNiaGeneralImportService>().FromNew().AsSingle();
        Container.Bind<ICalriNiaGeneralCloudService>().To<CalriNiaGeneralCloudService>().FromNew().AsSingle();
        Container.Bind<IHierarchyService>().To<CalriNiaHierarchyService>().FromNew().AsSingle();
        Container.Bind<ICalriNiaObjectInteractionService>().To<CalriNiaObjectInteractionService>().FromNew().AsSingle();
        Container.Bind<ICalriNiaMetadataProviderService>().To<CalriniaMetadataProviderService>().FromNew().AsSingle();
    }

    private void InstallHierarchyBinding()
    {
        Container.Bind<SpaceManagerMediator>().FromInstance(SpaceManagerMediator);
    }

    /// <summary>
    /// The mediators are scene instances, while AnnotationManager is constructed by the container
    /// and shared as a singleton.
    /// </summary>
    private void InstallAnnotationBinding()
    {
        Container.Bind<AnnotationMediator>().FromInstance(AnnotationMediator).AsSingle();
        Container.Bind<AnnotationManager>().FromNew().AsSingle();
        Container.Bind<AnnotationSynchronisationMediator>().FromInstance(AnnotationSynchronisationMediator).AsSingle();
        Container.Bind<AnnotationToolSettingsViewModel>().FromInstance(AnnotationToolSettingsViewModel);
    }

    private void InstallHandCaptureBinding()
    {
        Container.Bind<HandCapturePanelGUIMediator>().FromInstance(HandCapturePanelGUIMediator).AsSingle();
        Container.Bind<HandCaptureSynchronisationMediator>().FromInstance(HandCaptureSynchronisationMediator).AsSingle();
        Container.Bind<HandMenubarMediator>().FromInstance(HandMenubarMediator).AsSingle();
    }

    private void InstallMeasurementBinding()
    {
        Container.Bind<MeasurementSynchronisationMediator>().FromInstance(MeasurementSynchronisationMediator).AsSingle();
        Container.Bind<MeasurementPanelMediator>().FromInstance(MeasurementPanelMediator);
    }

    /// <summary>
    /// Each StackingPanel.Factory Create call instantiates a new panel from the prefab and injects
    /// it. The models and view models are singletons, so every panel created this way shares the
    /// same stacking state.
    /// </summary>
    private void InstallStackingTool()
    {
        // Declaring the signal lets classes fire and subscribe to StackingPanelOpenedSignal
        // through the SignalBus installed first in InstallBindings.
        Container.DeclareSignal<StackingPanelOpenedSignal>();
        Container.BindFactory<StackingPanel, StackingPanel.Factory>().FromComponentInNewPrefab(StackingPanelPrefab);
        Container.Bind<StackingSelectionModel>().FromNew().AsSingle();
        Container.Bind<StackingModel>().FromNew().AsSingle();
        Container.Bind<StackingTool>().FromNew().AsSingle();
        Container.Bind<StackingPanelViewModel>().FromNew().AsSingle();
        Container.Bind<AlignmentViewModel>().FromNew().AsSingle();
        Container.Bind<InsideStackingModeViewModel>().FromNew().AsSingle();
        Container.Bind<OutsideStackingModeViewModel>().FromNew().AsSingle();
        Container.Bind<StackingSelectionViewModel>().FromNew().AsSingle();
        Container.Bind<StackToolMediator>().FromInstance(StackToolsMediator).AsSingle();
        Container.Bind<StackToolSynchronisation>().FromInstance(StackToolSynchronisation).AsSingle();
    }

    /// <summary>
    /// The comparing tool mirrors the stacking setup: a declared open signal, prefab factories for
    /// panels and bounding boxes, and singleton models and view models shared by all created
    /// instances.
    /// </summary>
    private void InstallComparingTool()
    {
        Container.DeclareSignal<ComparingPanelOpenedSignal>();
        Container.BindFactory<ComparingPanel, ComparingPanel.Factory>().FromComponentInNewPrefab(ComparingPanelPrefab);
        Container.BindFactory<ComparingBoundBox, ComparingBoundBox.Factory>().FromComponentInNewPrefab(ComparingBoxPrefab);
        Container.Bind<ComparingToolMediator>().FromInstance(ComparisonToolMediator).AsSingle();
        Container.Bind<ComparingSelectionModel>().FromNew().AsSingle();
        Container.Bind<ComparingModel>().FromNew().AsSingle();
        Container.Bind<ComparingTool>().FromNew().AsSingle();
        Container.Bind<ComparingSelectionViewModel>().FromNew().AsSingle();
        Container.Bind<ComparingViewModel>().FromNew().AsSingle();
        Container.Bind<ComparingToolSynchronisation>().FromInstance(ComparingToolSynchronisation).AsSingle();
    }

    /// <summary>
    /// Serialization classes are bound first so the scene builders, importers and exporters below
    /// can receive them by injection.
    /// </summary>
    private void InstallSceneManagement()
    {
        InstallSerialization();

        // A new WelcomeModel is constructed by the container here; the WelcomePanelViewModel scene
        // object is only injected, not bound.
        Container.Bind<WelcomeModel>().FromNew().AsSingle();
        Container.QueueForInject(WelcomePanelViewModel);
        Container.Bind<WelcomePanelMediator>().FromInstance(WelcomePanelMediator).AsSingle();

        // Each AresSpace.Factory Create call instantiates a fresh AresSpace from the prefab with
        // its dependencies injected.
        Container.BindFactory<AresSpace, AresSpace.Factory>().FromComponentInNewPrefab(AresSpacePrefab);
        Container.Bind<SceneObjectRegistry>().FromNew().AsSingle();
        Container.Bind<AresSceneBuilder>().FromNew().AsSingle();
        Container.Bind<SceneChangedObjectManager>().FromNew().AsSingle();
        Container.Bind<SceneManagementServices>().FromNew().AsSingle();
        Container.Bind<AresSpaceImporter>().FromNew().AsSingle();
        Container.Bind<AresSceneImporter>().FromNew().AsSingle();
        // AsTransient gives every consumer its own instance, so these three hold no state shared
        // between consumers, unlike the singletons in this group.
        Container.Bind<SceneFolderManager>().FromNew().AsTransient();
        Container.Bind<SceneExporter>().FromNew().AsTransient();
        Container.Bind<MenuExporter>().FromNew().AsTransient();
        Container.Bind<SceneRemover>().FromNew().AsSingle();
        Container.Bind<SceneManagementMediator>().FromInstance(SceneManagementMediator);
    }

    /// <summary>
    /// All three are singletons, so every scene serializer, deserializer and data manager consumer
    /// shares one instance.
    /// </summary>
    private void InstallSerialization()
    {
        Container.Bind<SerializationDataManager>().FromNew().AsSingle();
        Container.Bind<SceneDeserializer>().FromNew().AsSingle();
        Container.Bind<SceneSerializer>().FromNew().AsSingle();
    }

    /// <summary>
    /// Only the mediator is resolvable; the view model is queued so its dependencies are injected
    /// without exposing it as a binding.
    /// </summary>
    private void VersionChecker()
    {
        Container.Bind<VersionCheckerMediator>().FromInstance(VersionCheckerMediator);
        Container.QueueForInject(VersionCheckerViewModel);
    }

    private void InstallCrossSectionTool()
    {
        Container.Bind<CrossSectionWidgetMediator>().FromInstance(CrossSectionWidgetMediator);
        Container.Bind<CrossSectionPanelMediator>().FromInstance(CrossSectionPanelMediator);
    }
    
    /// <summary>
    /// The manager prefab is instantiated once at startup. The model and view model are scene
    /// instances that are both bound and queued, so their dependencies are injected even if nothing
    /// resolves them. MetadataModel is deinitialized again in OnDestroy.
    /// </summary>
    private void InstallMetadataBinding()
    {
        Container.Bind<MetadataManager>().FromComponentInNewPrefab(MetadataManagerPrefab).AsSingle().NonLazy();
        Container.Bind<MetadataModel>().FromInstance(MetadataModel).AsSingle();
        Container.Bind<MetadataViewModel>().FromInstance(MetadataViewModel).AsSingle();
        
        Container.QueueForInject(MetadataModel);
        Container.QueueForInject(MetadataViewModel);
        
    }
}
