/*
 * Wraps the camera map and raises reset view, orbit and view mode actions again as events with
 * their phase. Orbit also passes the Vector2 it reads.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.InputManager.Abstract;

namespace _Absorber.Infrastructure.InputManager.ActionMaps
{
	[AbsLog]
	public class CameraActionMap : ActionMapContainerBase, InputMapping.ICameraActions
	{
		public CameraActionMap(InputMapping controller) : base(controller)
		{
		}
		
		/// <summary>
		/// Settable flag that defaults to true. Its initializer runs before the base constructor
		/// calls Init.
		/// </summary>
		public bool CameraPointerStatus { get; set; } = true;

		public event Action<InputActionPhase> ResetViewInvoked;
		public event Action<Vector2, InputActionPhase> OrbitInvoked;
		public event Action<InputActionPhase> ViewModeInvoked;

		protected override InputActionMap GetActionMapFromController()
		{
			return Controller.Camera.Get();
		}

		protected override void SetCallbacks()
		{
			Controller.Camera.SetCallbacks(this);
		}

		public void OnResetView(InputAction.CallbackContext context)
		{
			ResetViewInvoked?.Invoke(context.phase);
		}

		public void OnOrbit(InputAction.CallbackContext context)
		{
			// ReadValue<Vector2> requires the Orbit action to produce a Vector2 value. Any other
			// control type makes this call throw.
			var value = context.ReadValue<Vector2>();
			OrbitInvoked?.Invoke(value, context.phase);
		}

		public void OnViewMode(InputAction.CallbackContext context)
		{
			ViewModeInvoked?.Invoke(context.phase);
		}
	}
}
