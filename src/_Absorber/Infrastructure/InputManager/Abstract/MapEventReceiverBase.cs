/*
 * Receives EventSystem pointer callbacks on a map object and raises each one again as a C# event
 * with the same PointerEventData. On pointer down it also clears the SelectionManager's selection
 * and makes the serialized target map the EventSystem's selected object. Both steps happen before
 * subscribers are notified. Enter and exit are raised the same way but cannot be overridden.
 */
using System;
using _Absorber.Core.Maps.Absorber;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Selection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Infrastructure.InputManager.Abstract
{
	public abstract class MapEventReceiverBase : MonoBehaviour, IAbsorberMapEventReceiver
	{
		/// <summary>
		/// OnPointerDown passes this object to SetSelectedGameObject, so it must be assigned in the
		/// inspector.
		/// </summary>
		[SerializeField] private AbsorberMap targetMap;

		#region IAbsorberMapEventReceiver inherited
		public GameObject GameObject => gameObject;
		#endregion

		#region Event Definitions

		public event Action<PointerEventData> PointerDownEvent;
		public event Action<PointerEventData> DragStartEvent;
		public event Action<PointerEventData> DragEndEvent;
		public event Action<PointerEventData> DragEvent;
		public event Action<PointerEventData> PointerClickEvent;

		public event Action<PointerEventData> PointerEnterEvent;
		public event Action<PointerEventData> PointerExitEvent;

		#endregion

		#region Interface handlers

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			// The selection is cleared first and targetMap is selected next. As a result,
			// PointerDownEvent subscribers already see an empty selection and the map as the
			// current EventSystem selection.
			MonoBehaviourSingleton<SelectionManager>.Instance.ClearSelection();
			
			EventSystem.current.SetSelectedGameObject(targetMap.gameObject, eventData);
			PointerDownEvent?.Invoke(eventData);
		}
		

		public virtual void OnDrag(PointerEventData eventData)
		{
			DragEvent?.Invoke(eventData);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			DragStartEvent?.Invoke(eventData);
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			DragEndEvent?.Invoke(eventData);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			PointerClickEvent?.Invoke(eventData);
		}

		public void OnPointerEnter(PointerEventData eventData)
		{
			PointerEnterEvent?.Invoke(eventData);
		}
		
		public void OnPointerExit(PointerEventData eventData)
		{
			PointerExitEvent?.Invoke(eventData);
		}

		#endregion
	}
}
