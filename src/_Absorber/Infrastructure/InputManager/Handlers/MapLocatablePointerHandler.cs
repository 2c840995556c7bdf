/*
 * Pointer handler on a locatable. On pointer down it makes the event target active and hands its
 * owner to LocatableInputManager, together with a multi-select drag flag, before the base raises
 * PointerDownAction.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.InputManager.ActionMaps;
using _Absorber.Infrastructure.Managers.MapLocatables.Input;
using _Absorber.Infrastructure.Managers.Selection;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Infrastructure.InputManager.Handlers
{
	[AbsLog]
	public class MapLocatablePointerHandler : BasicPointerHandler
	{
		[SerializeField] private UniversalMapLocatable owner;

		public override void OnPointerDown(PointerEventData eventData)
		{
			LocatableInputManager.BuildInstance.SetEventTargetAsActiveTarget();
			var isSelectedLocatable = SelectionManager.Instance.IsSelected(owner);
			// The flag is true for a right-button press on an owner that is already selected, or
			// whenever modifier key two is held. For example, a left press on an unselected owner
			// without the key passes false.
			bool multiSelectDragOrMouseDown = eventData.button == PointerEventData.InputButton.Right && isSelectedLocatable;
			multiSelectDragOrMouseDown |= ActionMapContainer.Instance.ActionStack.ModifierKeyTwoStatus;

			// The target is set before base.OnPointerDown, so PointerDownAction subscribers
			// already see the owner as the target.
			LocatableInputManager.Instance.SetTargetLocatable(owner, multiSelectDragOrMouseDown);

			base.OnPointerDown(eventData);
		}
	}
}
