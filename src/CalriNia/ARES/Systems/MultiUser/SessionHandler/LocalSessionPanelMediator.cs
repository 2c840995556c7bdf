/*
 * Mediator for local mode that builds the local action set and answers the panel's callbacks.
 * Activating or deactivating the panel switches local mode on the active controller. A typed
 * address is normalised by adding a default port before it is turned into a SerializedIpAddress
 * and sent as a join request.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.Services.MultiUser;
using UnityEngine;

namespace CalriNia.ARES.Systems.MultiUser.SessionHandler
{
	public class LocalSessionPanelMediator : BaseSessionPanelMediator<LocalSessionGUIActions, 
		LocalSessionPanelGUIContainer, ILocalSessionPanelController>
	{
		#region Properties
		
		protected override MultiUserMode MultiUserMode => MultiUserMode.Local;
		
		/// <summary>
		/// A direct cast: it throws if the active controller is not a LocalSessionPanelController.
		/// </summary>
		protected LocalSessionPanelController LocalSessionPanelController
			=> (LocalSessionPanelController) ActiveController;
		
		#endregion

		#region Base Overrides
		
			protected override LocalSessionGUIActions SetBaseSessionGUIActions()
		{
			return new LocalSessionGUIActions()
			{
				CreateSession = Gui_CreateSession,
				ConnectToSession = Gui_ConnectToSession,
				DirectConnection = Gui_DirectConnect,
				GetConnectionStateMaterial = Gui_GetConnectionStateMaterial,
				GetConnectionStateLocaID = Gui_GetConnectionStateLocaId,
				IsIpAddressValid = Gui_IsIpAddressValid,
				ConnectViaQRCode = Gui_JoinSessionByQrCode
			};
		}

		private void Gui_JoinSessionByQrCode()
		{
			JoinSessionByQrCode();
		}

		/// <summary>
		/// Both activation paths go through the controller, so its event subscriptions follow the
		/// panel's active state.
		/// </summary>
		protected override void SetPanelActive(bool isActive)
		{
			if (isActive)
				LocalSessionPanelController.ActivateLocalMode();
			else
				LocalSessionPanelController.DeActivateLocalMode();
		}
		
		#endregion

		#region Gui Actions

		private void Gui_CreateSession()
		{
			MultiUserService.CreateSession();
		}

		private void Gui_ConnectToSession(SessionInfo sessionInfo)
		{
			MultiUserService.RequestJoinSession(sessionInfo);
		}
		
		private void Gui_DirectConnect(string targetIpInputText)
		{
			SessionInfo joinSessionInfo = new SessionInfo(ParseTargetAddress(targetIpInputText));
			
			MultiUserService.RequestJoinSession(joinSessionInfo);
		}
		
		#endregion
		
		private SerializedIpAddress ParseTargetAddress(string targetIpInput)
		{
			//IPv4
			string input = targetIpInput;
			string[] ipComponents = input.Trim().Split(":");
			// A wrong part count is only logged; the input still goes on to SerializedIpAddress
			// unchanged.
			if (ipComponents.Length != 1 && ipComponents.Length != 2)
			{
				Debug.LogError("IP Address has wrong format");
			}

			if (ipComponents.Length == 1) //Port gets added if not given
			{
				// The port is appended to the trimmed address, so surrounding spaces go away only
				// in this branch.
				input = ipComponents[0] + ":" + 18235;
			}

			return new SerializedIpAddress(input);
		}

		private bool Gui_IsIpAddressValid(string ip)
		{
			return SerializedIpAddress.IsValidIpAddressString(ip);
		}
	}
}
