/*
 * Wraps the locatables map, which ActionMapContainer starts disabled, and raises move, elevation,
 * rotate and pointer click actions again as events. Move, elevation and rotate pass the value read
 * from the action together with its phase.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.InputManager.Abstract;

namespace _Absorber.Infrastructure.InputManager.ActionMaps
{
	[AbsLog]
	public class LocatablesActionMap : ActionMapContainerBase, InputMapping.ILocatablesActions
	{
		public LocatablesActionMap(InputMapping controller) : base(controller)
		{
		}
		
		public event Action<Vector2, InputActionPhase> MoveInvoked;
		public event Action<float, InputActionPhase> ElevationInvoked;
		public event Action<float, InputActionPhase> RotateInvoked;
		public event Action<InputActionPhase> PointerClickInvoked;

		protected override InputActionMap GetActionMapFromController()
		{
			return Controller.Locatables.Get();
		}

		protected override void SetCallbacks()
		{
			Controller.Locatables.SetCallbacks(this);
		}

		public void OnMove(InputAction.CallbackContext context)
		{
			// The value is read on every callback, so subscribers receive each phase with the
			// value current at that phase.
			var delta = context.ReadValue<Vector2>();
			MoveInvoked?.Invoke(delta, context.phase);
		}

		public void OnElevation(InputAction.CallbackContext context)
		{
			// Elevation and rotate are read as single floats, so their bindings must yield a
			// one-dimensional value.
			var delta = context.ReadValue<float>();
			ElevationInvoked?.Invoke(delta, context.phase);
		}

		public void OnRotate(InputAction.CallbackContext context)
		{
			var delta = context.ReadValue<float>();
			RotateInvoked?.Invoke(delta, context.phase);
		}

		/// <summary>
		/// Only the phase is forwarded; no pointer position is read here.
		/// </summary>
		public void OnPointerClick(InputAction.CallbackContext context)
		{
			PointerClickInvoked?.Invoke(context.phase);
		}
	}
}
