/*
 * Registers the assembly extension's objects in a Zenject container. These are the
 * inspector-assigned model, view models and GUI mediator, plus AppManager, AssemblyImporter and
 * two child components found through the injected binding target, mostly as single instances. It
 * also registers a WorkTimeSystem factory, queues the serialized objects for injection and builds
 * ReportGenerator eagerly. On destroy it deinitializes the model and two view models.
 */
using CalriNia.ARES.Pro.AssemblyExtension;
using CalriNia.Assembly;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.GUI;
using CalriNia.Assembly.HandMenu;
using CalriNia.Assembly.ModularSystem.Core.Definitions;
using CalriNia.Assembly.Recording.Screenshot;
using CalriNia.Assembly.Reporting;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.TimeMarkers;
using CalriNia.Assembly.Utilities;
using Zenject;

public class AssemblyExtensionInstaller : MonoInstaller
{
    public WorkInstructionsPanelViewModel WorkInstructionsPanelViewModel;
    public WorkInstructionsModel WorkInstructionsModel;
    public AssemblyHandMenuViewModel AssemblyHandMenuViewModel;
    public AssemblyTimeMarkerSubPanelViewModel TimeMarkerViewModel;
    public AssemblyExtensionPanelGuiMediator AssemblyExtensionPanelGuiMediator;

    private AssemblyExtensionZenjectBindingTarget _workInstructionsObject;

    /// <summary>
    /// Prefer injecting the AssemblyExtensionBindingTarget MonoBehaviour instead of using
    /// FindObjectOfType etc. It achieves the same result but it explicitly forces the zenject script execution order.
    /// </summary>
    [Inject]
    public void Install(AssemblyExtensionZenjectBindingTarget workInstructionsObject)
    {
        _workInstructionsObject = workInstructionsObject;
    }

    /// <summary>
    /// Every lookup below goes through the object stored by Install, so Install must run before
    /// this method.
    /// </summary>
    public override void InstallBindings()
    {
        // AppManager and AssemblyImporter are taken as components already on the binding target's
        // GameObject rather than created anew.
        Container.Bind<AppManager>().FromComponentOn(_workInstructionsObject.gameObject).AsSingle();
        Container.Bind<AssemblyImporter>().FromComponentOn(_workInstructionsObject.gameObject).AsSingle();

        Container.Bind<WorkInstructionsModel>().FromInstance(WorkInstructionsModel).AsSingle();
        Container.Bind<WorkInstructionsPanelViewModel>().FromInstance(WorkInstructionsPanelViewModel).AsSingle();
        Container.Bind<AssemblyTimeMarkerSubPanelViewModel>().FromInstance(TimeMarkerViewModel);

        // WorkTimeSystem's constructor also needs a WorkInstructionsModel, which the factory gets
        // from the binding above, while callers pass the manager and import data.
        Container.BindFactory<ModularSystemManager, AssemblyImportData, WorkTimeSystem, WorkTimeSystem.Factory>();

        var modularSystemStepSpawner = _workInstructionsObject.GetComponentInChildren<ModularSystemStepSpawner>(true);
        Container.Bind<ModularSystemStepSpawner>().FromInstance(modularSystemStepSpawner).AsSingle();

        var screenshotRecorder = _workInstructionsObject.GetComponentInChildren<ScreenshotRecorder>(true);
        Container.Bind<ScreenshotRecorder>().FromInstance(screenshotRecorder).AsSingle();

        Container.Bind<AssemblyExtensionPanelGuiMediator>().FromInstance(AssemblyExtensionPanelGuiMediator).AsSingle();

        // The container does not create these scene-assigned objects, so they are queued to
        // receive their own injected members.
        Container.QueueForInject(WorkInstructionsModel);
        Container.QueueForInject(WorkInstructionsPanelViewModel);
        Container.QueueForInject(AssemblyHandMenuViewModel);
        Container.QueueForInject(TimeMarkerViewModel);

        // NonLazy builds ReportGenerator when the container starts, even if nothing ever requests
        // it.
        Container.Bind<ReportGenerator>().FromNew().AsSingle().NonLazy();
    }

    private void OnDestroy()
    {
        WorkInstructionsModel.Deinitialize();
        WorkInstructionsPanelViewModel.Deinitialize();
        TimeMarkerViewModel.Deinitialize();
    }
}
