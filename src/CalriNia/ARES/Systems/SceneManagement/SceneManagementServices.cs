/*
 * Holds the scene-management services and wires them to the mediator in a fixed order. Initialize
 * resolves the general import and manipulation services from the service locator and takes the
 * notification service. It then initializes the scene object registry, the changed-object tracker
 * and the scene exporter, registering mediator event handlers before and after these steps.
 * SettingsProvider and SceneExporter are read through on each access rather than stored.
 */
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using Zenject;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneManagementServices
    {
        [Inject]
        public readonly SceneChangedObjectManager SceneChangedObjectManager;

        [Inject]private readonly SceneManagementMediator _mediator;

        public ICalnoDexSettingsProvider SettingsProvider => CalnoDex.ApplicationSettingsProvider;
        public ICalriNiaGeneralImportService GeneralImportService;
        public ICalriNiaNotificationService NotificationService;
        public ICalriNiaManipulationService ManipulationService;
        public SceneExporter SceneExporter => _mediator.SceneExporter;

        /// <summary>
        /// The object registry is set up and scene loading is reported finished before the exporter
        /// is initialized; the boolean results of the helpers are ignored.
        /// </summary>
        public void Initialize()
        {
            _mediator.RegisterCadImportEvents();
            InitializeCadImportService();
            InitializeSceneObjectRegistry();
            InitializeSceneChangedObjectManager();
            InitializeNotificationService();
            InitializeSceneExporter();
            InitializeManipulationService();
            _mediator.RegisterMeasurementManagerEvents();
            _mediator.RegisterAnnotationManagerEvents();
            _mediator.RegisterMultimediaManagerEvents();
        }

        /// <summary>
        /// When the import service cannot be resolved, the error is logged and the registry's
        /// import events are not registered; the remaining services are still initialized.
        /// </summary>
        private bool InitializeCadImportService()
        {
            GeneralImportService = CalnoDex.GetService<ICalriNiaGeneralImportService>();

            if (GeneralImportService == null)
            {
                UnityEngine.Debug.LogError("Could not get Cad-ImportService");
                return false;
            }
            _mediator.SceneObjectRegistry.RegisterGeneralImportServiceEvents();
            return true;
        }

        private bool InitializeNotificationService()
        {
            NotificationService = CalnoDex.NotificationService;

            return true;
        }

        private bool InitializeManipulationService()
        {
            ManipulationService = CalnoDex.GetService<ICalriNiaManipulationService>();

            return true;
        }
        private void InitializeSceneObjectRegistry()
        {
            _mediator.SceneObjectRegistry.InitializeProgressHandler(_mediator.CadImportProgressHandler);
            _mediator.RegisterSceneObjectRegistryEvents();
            _mediator.OnSceneLoadingFinished();
        }

        private bool InitializeSceneChangedObjectManager()
        {
            SceneChangedObjectManager.Initialize();
            _mediator.RegisterSceneChangeManagerEvents();
            return true;
        }

        private void InitializeSceneExporter()
        {
            // Creates the exporter's state handler and model exporter, which ExportSceneAsync
            // depends on.
            SceneExporter.Initialize();
        }
    }
}
