/*
 * Local session panel and its action set: the panel keeps its own list of discovered sessions and
 * redraws the scrollable list after every change. It shows the no-broadcast hint when the list is
 * empty, and it forwards a selected entry, a typed address and address validation to the
 * mediator's callbacks.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public class LocalSessionGUIActions : BaseConnectionSessionGUIActions
	{
		public Action<string> DirectConnection;
		public Action<SessionInfo> ConnectToSession;
		/// <summary>
		/// Validates the address field; invoked without a null check.
		/// </summary>
		public Func<string, bool> IsIpAddressValid;
	}

	public class LocalSessionPanel : BaseSessionPanel
	{
		[SerializeField] private AresScrollableList _sessionList;

		[SerializeField] 
		private GameObject _noSessionBroadcastReceived;

		private LocalSessionGUIActions _localPanelActions => PanelActions as LocalSessionGUIActions;

		/// <summary>
		/// Local mirror of the sessions; the scrollable list is rebuilt from it after every change.
		/// </summary>
		private List<SessionInfo> _currentSessions = new List<SessionInfo>();

		protected override void Initialize()
		{
			_sessionList.ListItemActionContainer = new SessionListActionsContainer()
			{
				SessionSelected = SessionList_SessionSelected
			};

			// Replaced on each Initialize, so sessions added before are dropped and the list shows
			// empty.
			_currentSessions = new List<SessionInfo>();
			UpdateSessionInfoList();
		}

		protected override bool IsInputFieldTextValid(string text)
		{
			return _localPanelActions.IsIpAddressValid.Invoke(text);
		}

		protected override void Gui_JoinSession()
		{
			_localPanelActions.DirectConnection?.Invoke(HostAddressText);
		}

		public void AddSession(SessionInfo session)
		{
			_currentSessions.Add(session);
			UpdateSessionInfoList();
		}

		public void RemoveSession(SessionInfo session)
		{
			_currentSessions.Remove(session);
			UpdateSessionInfoList();
		}

		public void UpdateSession(SessionInfo session)
		{
			// Remove then Add moves the entry to the end; if no equal entry existed, it is simply
			// added.
			_currentSessions.Remove(session);
			_currentSessions.Add(session);
			UpdateSessionInfoList();
		}

		public void ClearSessions()
		{
			_currentSessions.Clear();
			UpdateSessionInfoList();
		}

		private void UpdateSessionInfoList()
		{
			int noOfSessions = _currentSessions.Count;
			// The hint shows only when the list is empty.
			_noSessionBroadcastReceived.SetActive(noOfSessions == 0);
			List<object> objectList = _currentSessions.ConvertAll((SessionInfo i) => (object) i);
			// The list's current ID is kept on a redraw, and a negative one falls back to 0.
			int currentID = _sessionList.CurrentID >= 0 ? _sessionList.CurrentID : 0;
			_sessionList.UpdateListItems(objectList, currentID, objectList.Count);
		}
		
		private void SessionList_SessionSelected(SessionInfo sessionInfo)
		{
			_localPanelActions.ConnectToSession.Invoke(sessionInfo);
		}
	}
}
