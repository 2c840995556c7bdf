/*
 * Gives the scene view access to the services it needs. The notification service and settings
 * provider are read from CalnoDex on each access, while SceneViewManager and MultiUserService are
 * injected. AreAllServicesInitialized runs the multi-user setup, which registers multi-user events
 * on the scene view once a network id exists. It also looks up the general import service and
 * reports whether both steps succeeded.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;
using CalriNia.VeldeLin.Core.Services;

namespace CalriNia.ARES.Systems.SceneManagement
{
	public class SceneViewServices
	{
		/// <summary>
		/// Injected by Zenject and used to check the network id and register multi-user events.
		/// </summary>
		[Inject]
		private readonly SceneViewManager _sceneView;

		/// <summary>
		/// Read from CalnoDex on every access rather than cached, so it reflects whatever
		/// the application holds at call time.
		/// </summary>
		public ICalriNiaNotificationService NotificationService
		{
			get
			{
				return CalnoDex.NotificationService;
			}
		}
		[Inject]
		public MultiUserService MultiUserService { get; private set; }

		/// <summary>
		/// Null until AreAllServicesInitialized has run, and null again if CalnoDex has no such
		/// service.
		/// </summary>
		public ICalriNiaGeneralImportService GeneralImportService { get; private set; }
		public ICalnoDexSettingsProvider SettingsProvider
		{
			get
			{
				return CalnoDex.ApplicationSettingsProvider;
			}
		}

		public bool AreAllServicesInitialized()
		{
			// Both steps are stored in variables before being combined, so the import service is
			// looked up even when the multi-user step fails.
			bool multiUserServiceSuccess = InitializeMultiUserService();

			bool generalImportExportServicesInitializeSuccess = InitializeGeneralImportService();

			return multiUserServiceSuccess && generalImportExportServicesInitializeSuccess;
		}

		public void CreateNotification(ICalriNiaNotificationContainer notificationContainer)
		{
			NotificationService.CreateNotification(notificationContainer);
		}

		private bool InitializeMultiUserService()
		{
			if (MultiUserService == null)
			{
				Debug.LogError("SceneViewServices: Failed to get MultiUserService!");
				return false;
			}

			// Multi-user events are registered only after both the service and the network id
			// checks pass.
			if (_sceneView.GetNetworkId() == null)
			{
				Debug.LogError("This component requires a NetworkIdentity!");
				return false;
			}

			_sceneView.RegisterMultiUserEvents();

			return true;
		}


		private bool InitializeGeneralImportService()
		{
			// Looked up again on every call, replacing any earlier value.
			GeneralImportService = CalnoDex.GetService<ICalriNiaGeneralImportService>();

			return GeneralImportService != null;
		}
	}
}
