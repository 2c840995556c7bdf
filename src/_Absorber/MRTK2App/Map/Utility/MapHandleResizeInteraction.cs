/*
 * Resizes the active map while a handle is dragged. Hover events track the distinct pointers over
 * the handle. A manipulation starts only if at most one pointer is hovering; it then requests
 * network ownership, records the pointer's map-local position and the map's dimensions, and starts
 * a per-frame loop. While this client owns the object, the loop turns the pointer position into
 * new dimensions, snaps small changes back and clamps to the configured limits. The first time a
 * drag goes out of range, it shows a limit popup. Ending the manipulation cancels the loop and
 * returns ownership, and disabling the component also cancels it.
 */
using System.Collections.Generic;
using System.Threading;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.Network.Utility;
using _Absorber.Infrastructure.Popup;
using _Absorber.MRTK2App.Interactables.Impl;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.MRTK2App.Map.Utility
{

	public class MapHandleResizeInteraction : AbsorberInteractable
	{
		/// <summary>
		/// Count of distinct pointers in _handPointer. The Contains checks keep a repeated hover
		/// event from counting twice.
		/// </summary>
		int _interactionCount = 0;

		const float deadZone = 0.015f;
		Vector3 _initPos;
		Vector2 _initDimension;
		Vector2 _posToDimOffset;
		IMixedRealityPointer _activePointer;
		NetworkObjectOwnershipManager _ownershipManager;

		CancellationTokenSource _cts;

		protected override void Awake()
		{
			base.Awake();

			_limitPopup = new MessagePopup().SetContent("Limit Reached")
				.SetMessageType(PopupMessageType.Info)
				.SetDuration(PopupDuration.Regular);

			_ownershipManager = GetComponentInParent<NetworkObjectOwnershipManager>();
		}

		protected override void OnDisable()
		{
			base.OnDisable();
			_cts?.Cancel();
		}

		public override void OnHoverStart(ManipulationEventData data)
		{
			base.OnHoverStart(data);
			if (_handPointer.Contains(data.Pointer)) return;

			_interactionCount++;
			_handPointer.Add(data.Pointer);
		}

		public override void OnHoverEnd(ManipulationEventData data)
		{
			base.OnHoverEnd(data);

			if (!_handPointer.Contains(data.Pointer)) return;

			_interactionCount--;
			_handPointer.Remove(data.Pointer);
		}

		public override void OnManipulationStart(ManipulationEventData data)
		{
			if (!enabled) return;
			if (_interactionCount > 1) return;

			_ownershipManager.RequestOwnership(this);
			_activePointer = data.Pointer;
			_initPos = ActiveMap.Current.transform.InverseTransformPoint(data.Pointer.Position);
			_initDimension = ActiveMap.Current.GetMapDimensions();
			// The offset stops the map from jumping at grab. Example: a pointer at local x 0.6 on
			// a width-1 map gives 1.2 - 1 = 0.2. Moving to x 0.7 later gives 1.4 - 0.2 = 1.2. Abs
			// makes either side of the center behave the same.
			float _x                = Mathf.Abs(2f * _initPos.x) - _initDimension.x;
			float _y                = Mathf.Abs(2f * _initPos.z) - _initDimension.y;

			_posToDimOffset = new Vector2(_x, _y);

			// Any earlier loop is cancelled first. The linked token also ends the loop when the
			// object is destroyed.
			_cts?.Cancel();
			_cts = new CancellationTokenSource();

			var source = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, destroyCancellationToken);

			ChangeMapDim(source.Token).Forget();
		}
		public override void OnManipulationEnd(ManipulationEventData data)
		{
			_cts?.Cancel();

			// Ownership is returned only when this client actually holds it.
			if (_ownershipManager != null && _ownershipManager.IsTrueOwner)
				_ownershipManager.ReturnOwnership(this);
		}

		private IPopupData _limitPopup;

		private const float _mapMaxDimDef = 2;
		private const float _mapMinDimDef = 0.8f;

		async UniTaskVoid ChangeMapDim(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{
				// Without ownership the loop idles frame by frame and resizes nothing until
				// ownership arrives.
				if (!_ownershipManager.IsTrueOwner)
				{
					await UniTask.NextFrame(token);
					continue;
				}

				//Dead zone calculation
				Vector3 _currentPos  = ActiveMap.Current.transform.InverseTransformPoint(_activePointer.Position);

				float _x                = Mathf.Abs(2f * (_currentPos.x)) - _posToDimOffset.x;
				// Changes within 0.015 of the starting size keep the starting size, so jitter at
				// grab does not resize the map.
				if (Mathf.Abs(_x - _initDimension.x) < deadZone)
					_x = _initDimension.x;

				float _y                = Mathf.Abs(2f * (_currentPos.z)) - _posToDimOffset.y;
				if (Mathf.Abs(_y - _initDimension.y) < deadZone)
					_y = _initDimension.y;

				Vector2 _newDimension = new Vector2(_x, _y);

				// Limits come from application settings when present, and otherwise from 2 and
				// 0.8.
				float _mapMaxDim = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings?.MapSettings?.MapMaxDim ?? _mapMaxDimDef;
				float _mapMinDim = MonoBehaviourSingleton<ApplicationSettingsManager>.Instance.Settings?.MapSettings?.MapMinDim ?? _mapMinDimDef;
				//Check dims to see if limit exceeded

				if (_newDimension.x < _mapMinDim || _newDimension.y < _mapMinDim
											     || _newDimension.x > _mapMaxDim || _newDimension.y > _mapMaxDim)
				{
					// The popup shows once per excursion. The flag clears only after a frame back
					// inside the limits.
					if (!_limitPopup.IsShowing && !_hasRequestedPopup)
					{
						_limitPopup.Show();
						_hasRequestedPopup = true;
					}
				}
				else
					_hasRequestedPopup = false;


				// Clamping happens after the limit check, so an out-of-range drag still triggers
				// the popup while the map stops at the limit.
				_newDimension.x = Mathf.Clamp(_newDimension.x, _mapMinDim, _mapMaxDim);
				_newDimension.y = Mathf.Clamp(_newDimension.y, _mapMinDim, _mapMaxDim);

				ActiveMap.Current.SetDimensions(_newDimension);

				await UniTask.NextFrame(token);
			}
		}

		bool _hasRequestedPopup;

		List<IMixedRealityPointer> _handPointer = new List<IMixedRealityPointer>();
	}
}
