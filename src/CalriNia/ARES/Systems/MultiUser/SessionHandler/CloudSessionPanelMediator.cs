/*
 * Mediator for cloud mode that builds the cloud action set and answers the panel's callbacks.
 * Before joining by ID, creating a session or joining by QR code, it checks that the cloud
 * sub-service was found and is ready; otherwise it shows an acknowledgement notification and
 * stops.
 */
using CalriNia.ARES.Systems.Notifications;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.NotificationService;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public class CloudSessionPanelMediator : BaseSessionPanelMediator<CloudSessionGUIActions, 
		CloudSessionPanelGUIContainer, ISessionPanelController>
	{
		#region Inspector
		
		[SerializeField] 
		private ARESAcknowledgementNotificationContainer _cloudNotUsableAcknowledgementNotification;

		#endregion

		#region Fields

		private ICalriNiaAWSService _awsService;

		#endregion

		#region Properties
		
		protected override MultiUserMode MultiUserMode => MultiUserMode.Cloud;

		#endregion
		
		
		#region Base Overrides
		
		/// <summary>
		/// Each delegate is bound here; the panel invokes IsSessionIDValid and JoinSessionWithID
		/// without null checks.
		/// </summary>
		protected override CloudSessionGUIActions SetBaseSessionGUIActions()
		{
			return new CloudSessionGUIActions()
			{
				GetConnectionStateMaterial = Gui_GetConnectionStateMaterial,
				GetConnectionStateLocaID = Gui_GetConnectionStateLocaId,
				
				JoinSessionWithID = Gui_JoinSessionWithId,
				IsSessionIDValid = Gui_IsSessionIdValid,
				CreateSession = Gui_CreateSession,
				ConnectViaQRCode = Gui_ConnectViaQrCode,
			};
		}

		/// <summary>
		/// Only activation switches the service to cloud mode; deactivation does nothing here.
		/// </summary>
		protected override void SetPanelActive(bool isActive)
		{
			if (isActive)
				MultiUserService.ChangeMode(MultiUserMode.Cloud);
		}

		protected override void OnAllServicesInitialized(CalnoDex.ServiceRegistryEventArgs eventArgs)
		{
			base.OnAllServicesInitialized(eventArgs);
			// The sub-service may not be found, leaving _awsService null; every action guard
			// treats null as not ready.
			CalnoDex.GetService<ICalriNiaGeneralCloudService>().TryGetSubService(out _awsService);
		}
		
		#endregion
		
		private bool Gui_IsSessionIdValid(string sessionId)
		{
			return MultiUserService.SessionHandler.IsValidSessionId(sessionId);
		}

		private void Gui_JoinSessionWithId(string sessionName)
		{
			// Null-conditional comparison: a null service gives null, which is not true, so null
			// and not-ready both show the notification.
			if (_awsService?.IsReadyToUse != true)
			{
				NotificationService.CreateNotification(_cloudNotUsableAcknowledgementNotification);
				return;
			}

			// The typed text is used directly as the session name.
			SessionInfo joinInfo = new SessionInfo(sessionName);

			MultiUserService.RequestJoinSession(joinInfo);
		}
		
		private void Gui_CreateSession()
		{
			if (_awsService == null || !_awsService.IsReadyToUse)
			{
				NotificationService.CreateNotification(_cloudNotUsableAcknowledgementNotification);
				return;
			}

			MultiUserService.CreateSession();
		}

		private void Gui_ConnectViaQrCode()
		{
			JoinSessionByQrCode();
		}

		protected override void JoinSessionByQrCode()
		{
			if (_awsService?.IsReadyToUse != true)
			{
				NotificationService.CreateNotification(_cloudNotUsableAcknowledgementNotification);
				return;
			}
			
			base.JoinSessionByQrCode();
		}
	}
}
