/*
 * Controller for local mode that forwards the multi-user service's session events to the local
 * panel. It subscribes on ActivateLocalMode and unsubscribes on DeActivateLocalMode. Each
 * forwarding method returns quietly when no panel exists, so events that arrive before
 * InitializeGUI or after DestroyGui are dropped.
 */
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public class LocalSessionPanelController : BaseSessionPanelController, ILocalSessionPanelController
	{
		/// <summary>
		/// Null when there is no panel or the panel is not a LocalSessionPanel, so every guard
		/// below skips.
		/// </summary>
		private LocalSessionPanel _localPanel => SessionPanel as LocalSessionPanel;
		public LocalSessionPanelController(SessionPanelGUIProfile guiProfile, LocalSessionGUIActions actions) : base(guiProfile, actions)
		{
		}

		public void AddSession(SessionInfo session)
		{
			if(!_localPanel)
				return;
			
			_localPanel.AddSession(session);
		}

		public void RemoveSession(SessionInfo session)
		{
			if(!_localPanel)
				return;
			
			_localPanel.RemoveSession(session);
		}

		public void UpdateSession(SessionInfo session)
		{
			if(!_localPanel)
				return;
			
			_localPanel.UpdateSession(session);
		}

		public void ClearSessionList()
		{
			if(!_localPanel)
				return;
			
			_localPanel.ClearSessions();
		}
		
		/// <summary>
		/// Handlers are attached before the mode changes, so session events raised from then on
		/// reach the panel. Each call adds the handlers again, so it must be paired with
		/// DeActivateLocalMode to avoid duplicate entries.
		/// </summary>
		public void ActivateLocalMode()
		{
			RegisterSessionEvents();
			MultiUserService.ChangeMode(MultiUserMode.Local);
		}

		public void DeActivateLocalMode()
		{
			DeregisterSessionEvents();
		}

		private void RegisterSessionEvents()
		{
			MultiUserService.SessionAdded += MultiUserService_SessionAdded;
			MultiUserService.SessionChanged += MultiUserService_SessionChanged;
			MultiUserService.SessionListCleared += MultiUserService_SessionListCleared;
			MultiUserService.SessionRemoved += MultiUserService_SessionRemoved;
		}

		/// <summary>
		/// Removing handlers that were never added is harmless for C# events.
		/// </summary>
		private void DeregisterSessionEvents()
		{
			MultiUserService.SessionAdded -= MultiUserService_SessionAdded;
			MultiUserService.SessionChanged -= MultiUserService_SessionChanged;
			MultiUserService.SessionListCleared -= MultiUserService_SessionListCleared;
			MultiUserService.SessionRemoved -= MultiUserService_SessionRemoved;
		}

		private void MultiUserService_SessionRemoved(SessionInfo sessionInfo)
		{
			RemoveSession(sessionInfo);
		}

		private void MultiUserService_SessionListCleared()
		{
			ClearSessionList();
		}

		private void MultiUserService_SessionChanged(SessionInfo sessionInfo)
		{
			UpdateSession(sessionInfo);
		}

		private void MultiUserService_SessionAdded(SessionInfo sessionInfo)
		{
			AddSession(sessionInfo);
		}
	}
}
