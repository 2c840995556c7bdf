/*
 * Base controller that creates a session panel from the profile's prefab, wires the GUI actions
 * into it and keeps it fed with the multi-user service and the latest connection state.
 * PassContentBody must run before InitializeGUI, because the stored parent is where the panel is
 * instantiated. UpdateConnectionState always caches the state, so a panel built later starts with
 * it. DestroyGui drops the panel reference before destroying it.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.Services.MultiUser;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public abstract class BaseSessionPanelController : BaseUiController, ISessionPanelController 
	{
		private readonly SessionPanelGUIProfile _guiProfile;
		private Transform _guiParent;

		[Inject] 
		protected SessionWindowHandler SessionWindowHandler;

		protected MultiUserService MultiUserService => SessionWindowHandler.MultiUserService;

		/// <summary>
		/// Cached so InitializeGUI can apply the state that arrived before the panel existed.
		/// </summary>
		private ConnectionState _connectionState;

		public BaseSessionGuiElement SessionPanel { get; private set; }

		protected BaseSessionPanelController(SessionPanelGUIProfile guiProfile, BaseSessionGUIActions actions) : base(actions)
		{
			_guiProfile = guiProfile;
		}

		public void PassContentBody(Transform parent)
		{
			_guiParent = parent;
		}

		public void UpdateConnectionState(ConnectionState state)
		{
			_connectionState = state;

            // Unity's implicit bool check skips the push when no panel exists or it was destroyed;
            // only the cache is updated then.
            if (SessionPanel)
            {
	            SessionPanel.MultiUserService = MultiUserService;
                SessionPanel.UpdateConnectionState(state);
            }
		}

		protected override ICalriNiaGUIElement InitializeGUI()
		{
			SessionPanel = Object.Instantiate(_guiProfile.PanelGUIPrefab as BaseSessionGuiElement, _guiParent);
			
			try
			{
				SessionPanel.InitializeGuiActions((BaseSessionGUIActions)Actions);
				var returnValue = InitializeGUI(SessionPanel.gameObject);

				SessionPanel.MultiUserService = MultiUserService;
				SessionPanel.UpdateConnectionState(_connectionState);
						
				return returnValue;
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}

			return SessionPanel;
		}

		protected override ICalriNiaGUIElement DestroyGui()
		{
			if (SessionPanel == null)
				return null;

			var gameObjectToDestroy = SessionPanel.gameObject;
			// Cleared first so later UpdateConnectionState calls skip the panel being destroyed.
			SessionPanel = null;

			return DestroyGui(gameObjectToDestroy, true);
		}
	}
}
