/*
 * Wraps one action map of the shared InputMapping. The constructor stores the mapping and runs
 * Init, which asks the subclass for its map and registers the subclass callbacks. After that,
 * EnableMap and DisableMap switch that map on and off.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using UnityEngine.InputSystem;

namespace _Absorber.Infrastructure.InputManager.Abstract
{
	[Serializable]
	[AbsLog]
	public abstract class ActionMapContainerBase
	{
		protected InputMapping Controller { get; }
		protected InputActionMap ActiveMap { get; private set; }

		protected ActionMapContainerBase(InputMapping controller)
		{
			Controller = controller;
			// This runs before the subclass constructor body, so the overrides that Init calls may
			// rely only on Controller.
			Init();
		}
        
		public void Init()
		{
			ActiveMap = GetActionMapFromController();
			SetCallbacks();
		}

		protected abstract InputActionMap GetActionMapFromController();

		protected abstract void SetCallbacks();

		internal void EnableMap()
		{
			ActiveMap.Enable();
		}

		internal void DisableMap()
		{
			ActiveMap.Disable();
		}
	}
}
