/*
 * Forwards every pointer and drag event that the map input sends to an IAbsorberMapEventReceiver
 * on to a serialized MapEventReceiverBase. This lets the real handler live on another object. It
 * also keeps a lazily created static logger that is reset at subsystem registration.
 */
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Absorber;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace _Absorber.Infrastructure.InputManager.Abstract
{
	[AbsLog]
	public class MapEventReceiverBridge : MonoBehaviour, IAbsorberMapEventReceiver
	{
		/// <summary>
		/// Must be assigned in the inspector, because each forwarding method dereferences it
		/// without a null check.
		/// </summary>
		[SerializeField] private MapEventReceiverBase targetReceiver;
		/// <summary>
		/// Exposes the bridge's own GameObject, not the target receiver's.
		/// </summary>
		public GameObject GameObject => gameObject;

		public void OnPointerDown(PointerEventData eventData) => targetReceiver.OnPointerDown(eventData);

		public void OnDrag(PointerEventData eventData) => targetReceiver.OnDrag(eventData);

		public void OnBeginDrag(PointerEventData eventData) => targetReceiver.OnBeginDrag(eventData);

		public void OnEndDrag(PointerEventData eventData) => targetReceiver.OnEndDrag(eventData);

		public void OnPointerClick(PointerEventData eventData) => targetReceiver.OnPointerClick(eventData);

		public void OnPointerEnter(PointerEventData eventData) => targetReceiver.OnPointerEnter(eventData);

		public void OnPointerExit(PointerEventData eventData) => targetReceiver.OnPointerExit(eventData);

		private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<MapEventReceiverBridge>());
		private static ILogger Logger => _loggerLazy.Value;

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			// Rebuilds the lazy logger only if one was already created, so static state left over
			// from an earlier play session is not reused.
			if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<MapEventReceiverBridge>());
		}
	}
}
