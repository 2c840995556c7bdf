/*
 * Wraps the action stack map and forwards copy, paste, delete and two modifier-key actions as
 * events that carry the input phase. The modifier handlers also keep a held flag for each key,
 * which other code can poll instead of subscribing. MapLocatablePointerHandler does this with key
 * two.
 */
using System;
using UnityEngine.InputSystem;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.InputManager.Abstract;

namespace _Absorber.Infrastructure.InputManager.ActionMaps
{
	[AbsLog]
	public class ActionStackActionMap : ActionMapContainerBase, InputMapping.IActionStackActions
	{
		public ActionStackActionMap(InputMapping controller) : base(controller)
		{
		}
		
		/// <summary>
		/// Set to true on Started or Performed and to false on Waiting, Canceled or Disabled. The
		/// flag is updated before ModifierKeyOneInvoked fires, so subscribers read the new value.
		/// </summary>
		public bool ModifierKeyOneStatus { get; private set; }
		public bool ModifierKeyTwoStatus { get; private set; }

		public event Action<InputActionPhase> CopyInvoked;
		public event Action<InputActionPhase> PasteInvoked;
		public event Action<InputActionPhase> DeleteInvoked;
		public event Action<InputActionPhase> ModifierKeyOneInvoked;
		public event Action<InputActionPhase> ModifierKeyTwoInvoked;


		protected override InputActionMap GetActionMapFromController()
		{
			return Controller.ActionStack.Get();
		}

		protected override void SetCallbacks()
		{
			Controller.ActionStack.SetCallbacks(this);
		}

		public void OnCopy(InputAction.CallbackContext context)
		{
			CopyInvoked?.Invoke(context.phase);
		}

		public void OnPaste(InputAction.CallbackContext context)
		{
			PasteInvoked?.Invoke(context.phase);
		}

		public void OnDelete(InputAction.CallbackContext context)
		{
			DeleteInvoked?.Invoke(context.phase);
		}

		public void OnModifierKeyOne(InputAction.CallbackContext context)
		{
			// Any phase not listed throws ArgumentOutOfRangeException, and the event is then not
			// raised.
			ModifierKeyOneStatus = context.phase switch
			{
				InputActionPhase.Started   => true,
				InputActionPhase.Performed => true,
				InputActionPhase.Waiting   => false,
				InputActionPhase.Canceled  => false,
				InputActionPhase.Disabled  => false,
				_ => throw new ArgumentOutOfRangeException()
			};
			ModifierKeyOneInvoked?.Invoke(context.phase);
		}

		public void OnModifierKeyTwo(InputAction.CallbackContext context)
		{
			// Uses the same phase-to-flag mapping as key one, stored in ModifierKeyTwoStatus
			// before ModifierKeyTwoInvoked fires.
			ModifierKeyTwoStatus = context.phase switch
			{
				InputActionPhase.Started   => true,
				InputActionPhase.Performed => true,
				InputActionPhase.Waiting   => false,
				InputActionPhase.Canceled  => false,
				InputActionPhase.Disabled  => false,
				_ => throw new ArgumentOutOfRangeException()
			};
			
			ModifierKeyTwoInvoked?.Invoke(context.phase);
		}
	}
}
