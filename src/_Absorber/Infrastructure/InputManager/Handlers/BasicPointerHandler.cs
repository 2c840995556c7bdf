/*
 * MonoBehaviour that forwards EventSystem pointer, drag and selection callbacks as C# events with
 * the same event data. Other components can react to the object's interactions by subscribing
 * instead of subclassing. Every handler is virtual, so a subclass can run extra logic and then
 * call the base to raise the event.
 */
using System;
using _Absorber.Core.Maps.Locatable;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Infrastructure.InputManager.Handlers
{
	public class BasicPointerHandler : MonoBehaviour, IInteractablePointerHandler
	{
		public event Action<BaseEventData> SelectedAction;

		public event Action<BaseEventData> DeselectedAction;

		public event Action<PointerEventData> PointerDownAction;

		public event Action<PointerEventData> DragAction;

		public event Action<PointerEventData> BeginDragAction;

		public event Action<PointerEventData> EndDragAction;

		public event Action<PointerEventData> PointerClickAction;

		/// <summary>
		/// Assigning null from inside the class drops every subscriber of all seven events at once.
		/// Subscribers must attach again after a reset.
		/// </summary>
		internal void ResetHandler()
		{
			SelectedAction        = null;
			DeselectedAction      = null;
			PointerDownAction     = null;
			DragAction            = null;
			BeginDragAction       = null;
			EndDragAction         = null;
			PointerClickAction    = null;
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			PointerDownAction?.Invoke(eventData);
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			DragAction?.Invoke(eventData);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			BeginDragAction?.Invoke(eventData);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			EndDragAction?.Invoke(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			PointerClickAction?.Invoke(eventData);
		}

		/// <summary>
		/// Select and deselect follow changes to the EventSystem's selected object rather than the
		/// pointer, which is why they carry BaseEventData.
		/// </summary>
		public virtual void OnSelect(BaseEventData eventData)
		{
			SelectedAction?.Invoke(eventData);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			DeselectedAction?.Invoke(eventData);
		}

	}
}
