/*
 * Wraps the world map and raises move, resize, zoom and zoom-to actions again as events. Move and
 * resize pass a Vector2, zoom passes a float, and zoom-to passes only the phase.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.InputManager.Abstract;

namespace _Absorber.Infrastructure.InputManager.ActionMaps
{
	[AbsLog]
	public class WorldMapActionMap :  ActionMapContainerBase, InputMapping.IWorldMapActions
	{
		public WorldMapActionMap(InputMapping controller) : base(controller)
		{
		}
		
		public event Action<Vector2, InputActionPhase> MoveInvoked;
		public event Action<Vector2, InputActionPhase> ResizeInvoked;
		public event Action<float, InputActionPhase> ZoomInvoked;
		public event Action<InputActionPhase> ZoomToInvoked;

		protected override InputActionMap GetActionMapFromController()
		{
			return Controller.WorldMap.Get();
		}

		protected override void SetCallbacks()
		{
			// Registers through AddCallbacks, whereas the other wrappers in this folder call
			// SetCallbacks.
			Controller.WorldMap.AddCallbacks(this);
		}
		

		public void OnMove(InputAction.CallbackContext context)
		{
			var delta = context.ReadValue<Vector2>();
			MoveInvoked?.Invoke(delta, context.phase);
		}

		public void OnResize(InputAction.CallbackContext context)
		{
			var delta = context.ReadValue<Vector2>();
			ResizeInvoked?.Invoke(delta, context.phase);
		}

		public void OnZoom(InputAction.CallbackContext context)
		{
			var delta = context.ReadValue<float>();
			// Zoom is read as a single float, so its binding must yield a one-dimensional value.
			ZoomInvoked?.Invoke(delta, context.phase);
		}

		public void OnZoomTo(InputAction.CallbackContext context)
		{
			ZoomToInvoked?.Invoke(context.phase);
		}
	}
}
