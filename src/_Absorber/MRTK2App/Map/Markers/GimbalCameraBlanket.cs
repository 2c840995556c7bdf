/*
 * Ties a device's gimbal camera to two map objects. GimbalCameraBlanket copies the gimbal's lens
 * settings onto a Unity camera. While not grabbed, it follows the gimbal rotation, and on release
 * it sends its rotation back as a gimbal request. If a prefab is set and the settings allow it, it
 * also creates an ROIMarker through MarkerManager, restoring stored data found under the marker's
 * name. Until it is first grabbed, the ROIMarker floats in front of that camera. Releasing it
 * grounds it if needed, stores its location and sends an ROI or PTZ request. Device and event
 * subscriptions are removed in OnDestroy.
 */
using System;
using System.Collections;
using _Absorber.App.Devices.DeviceLink;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility.Enum.Location;
using _Absorber.Infrastructure.Devices.Gimbal;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.HomePin;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.Marker;
using _Absorber.Infrastructure.Managers.Marker.Manager;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;
using EventType = _Absorber.Core.Events.EventType;

#pragma warning disable CS0618 // Type or member is obsolete

namespace _Absorber.MRTK2App.Map.Markers
{
	public class GimbalCameraBlanket : MonoBehaviour
	{
		[SerializeField]
		GameObject _roiModelPrefab;

		[SerializeField]
		GimbaledCamera gimbledCamera;

		[SerializeField]
		public Camera targetCam;

		[SerializeField]
		private ROIMarker.RequestType requestType;

		/// <summary>
		/// Device found among the parents in Start. It supplies the marker name and receives gimbal
		/// requests.
		/// </summary>
		UniversalDevice _owner;

		void Start()
		{
			transform.localRotation = gimbledCamera.GetGimbalRotation();
			_owner = GetComponentInParent<UniversalDevice>();

			var gimbalSettings = gimbledCamera.Settings;

			targetCam.focalLength = gimbalSettings.FocalLength;
			targetCam.sensorSize = gimbalSettings.SensorSize;
			targetCam.aspect     = gimbalSettings.AspectRatio;

			// These early returns come after the lens setup, so the camera is configured even when
			// no marker is made.
			if (_roiModelPrefab == null)
				return;

			if (gimbalSettings.CreateRoiMarker == false)
				return;

			// This name is the key into MarkersData. The same device name and id therefore restore
			// the stored marker rather than creating a second one.
			string _markerName = _owner.name + " " + _owner.DeviceId + "'s ROI Marker";

			if (MonoBehaviourSingleton<MarkerManager>.Instance.MarkersData.ContainsKey(_markerName))
			{
				var _markerData = MonoBehaviourSingleton<MarkerManager>.Instance.MarkersData[_markerName];
				var _roi = MonoBehaviourSingleton<MarkerManager>.Instance.CreateNewMarker<ROIMarker>(_markerData);
				_roi.gameObject.name = _markerName;
				SetROIProperties(_roi);
			}
			else
			{
				MarkerProperties _props = new MarkerProperties(_roiModelPrefab, MarkerType.Roi, false);

				// A new marker is placed 0.1 world units along world forward from the device's
				// world position, then converted back to a map location.
				Vector3 _creationPos = MonoBehaviourSingleton<LocationMapService>.Instance.MapToWorldPosition(_owner.MapCoords);
				var _location        = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(_creationPos + Vector3.forward * 0.1f);

				var _roi = MonoBehaviourSingleton<MarkerManager>.Instance.CreateNewMarker<ROIMarker>(_props, _location, _markerName);
				_roi.markerData.MarkerMetaData.Add("locationSet", false);
				SetROIProperties(_roi);
			}
		}

		void SetROIProperties(ROIMarker roi)
		{
			roi.Device = _owner;
			roi.TargetCam = targetCam;
			roi.requestType = requestType;
			
			// ROIMarker.Start reads Device and TargetCam, so both are assigned before the marker
			// is activated.
			roi.gameObject.SetActive(true);
		}

		/// <summary>
		/// While true, Update overwrites the blanket's rotation with the gimbal's every frame. The
		/// grab handlers clear the flag so the user can turn it.
		/// </summary>
		private bool lockToGimbal = true;

		void Update()
		{
			if (lockToGimbal)
			{
				transform.localRotation = gimbledCamera.GetGimbalRotation();
			}
			else
			{
				// While unlocked, roll is zeroed each frame, so only pitch and yaw from the grab
				// remain.
				Vector3 _euler = transform.localRotation.eulerAngles;
				_euler.z = 0;
				transform.localRotation = Quaternion.Euler(_euler);
			}
		}

		public void OnBlanketGrabStart()
		{
			lockToGimbal = false;
		}

		public void OnBlanketGrabEnd()
		{
			// Sends the released rotation, then relocks. From the next frame the blanket shows the
			// gimbal's reported rotation again.
			_owner.SendGimbalRequest(transform.localRotation);
			lockToGimbal = true;
		}

		public void ResetBlanket()
		{
			// Relocks without sending anything, discarding any unsent user rotation.
			lockToGimbal = true;
		}
	}

	[Obsolete]
	[AbsLog("")]
	public partial class ROIMarker : Marker
	{
		[SerializeField]
		Transform model;

		DeviceLinkVisualController linkVisuals;
		UnityDeviceData _deviceData;
		/// <summary>
		/// False until the first grab or after a reset. While false, LateUpdate pins the model in
		/// front of TargetCam.
		/// </summary>
		bool locationSet;
		bool _manipulating;
		IKillable.KillHandler _onDeviceKill;
		/// <summary>
		/// The delegates are kept so that OnDestroy can unsubscribe exactly the ones
		/// SetDeviceEvents added.
		/// </summary>
		UnityAction<AbsorberEventData> _onHide, _onShow, _onHoverStart, _onHoverEnd, _onReset;

		public UniversalDevice Device;
		public Camera TargetCam;
		public RequestType requestType;

		[SerializeField]
		private float _modelScalevalue = 0.1f;

		[SerializeField]
		private float _offsetMultiplier = 0.1f;

		public void Start()
		{
			linkVisuals = GetComponentInChildren<DeviceLinkVisualController>();
			linkVisuals.anchor = Device.RenderContainer.transform;
			SetObjectManipulator();
			_deviceData = Device.DeviceData;
			// Reparents under the scene's marker container with identity rotation before
			// registering with the location service under Transform authority.
			transform.parent = MonoBehaviourSingleton<AbsorberSceneManager>.Instance.MarkerContainer.transform;
			transform.rotation = Quaternion.identity;
			SetDeviceEvents();
			MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(this, transform, LocationAuthority.Transform, true);
			model = GetComponent<MarkerSkeletonContainer>().RenderContainer.transform;
			model.localScale = Vector3.one * _modelScalevalue;
		}

		void SetDeviceEvents()
		{
			_onDeviceKill = _ => DestroyROIMarker();
			Device.OnKill += _onDeviceKill;

			_onHide       = _ => gameObject.SetActive(false);
			_onShow       = _ => gameObject.SetActive(true);
			_onHoverStart = _ => SetLinkVisualRender(true);
			_onHoverEnd   = _ => SetLinkVisualRender(false);
			_onReset      = _ => ResetROIToDefault();
			var eventHandler = Device.GetComponentInParent<AbsorberEventHandler>();
			eventHandler.SubscribeToEvent(EventType.Hide, _onHide);
			eventHandler.SubscribeToEvent(EventType.Show, _onShow);
			eventHandler.SubscribeToEvent(EventType.OnHoverStart, _onHoverStart);
			eventHandler.SubscribeToEvent(EventType.OnHoverEnd, _onHoverEnd);
			eventHandler.SubscribeToEvent(EventType.Reset, _onReset);
		}

		void SetObjectManipulator()
		{
			var manipulator = GetComponentInChildren<ObjectManipulator>();
			manipulator.HostTransform = GetComponent<MarkerSkeletonContainer>().RenderContainer.transform;
			manipulator.OnManipulationStarted.AddListener(_ => OnGrabStart());
			manipulator.OnManipulationEnded.AddListener(_ => OnGrabEnd());
			manipulator.OnHoverEntered.AddListener(_ => SetLinkVisualRender(true));
			manipulator.OnHoverExited.AddListener(_ => SetLinkVisualRender(false));

			GetComponentInChildren<ClampToMapBounds>().renderOwner = GetComponent<MarkerSkeletonContainer>().RenderContainer.transform;
		}

		protected void LateUpdate()
		{
			if (locationSet)
				return;

			// Default placement: _offsetMultiplier (0.1 by default) along the target camera's
			// forward, redone every frame until the marker is placed.
			model.position = TargetCam.transform.position + TargetCam.transform.forward * _offsetMultiplier;
		}

		public override void OnDestroy()
		{
			// The handlers are set in Start, so a marker destroyed before it started has none.
			if (Device && _onHide != null)
			{
				Device.OnKill -= _onDeviceKill;
				var eventHandler = Device.GetComponentInParent<AbsorberEventHandler>();
				// The same handlers that SetDeviceEvents subscribed are removed.
				eventHandler?.UnsubscribeToEvent(EventType.Hide, _onHide);
				eventHandler?.UnsubscribeToEvent(EventType.Show, _onShow);
				eventHandler?.UnsubscribeToEvent(EventType.OnHoverStart, _onHoverStart);
				eventHandler?.UnsubscribeToEvent(EventType.OnHoverEnd, _onHoverEnd);
				eventHandler?.UnsubscribeToEvent(EventType.Reset, _onReset);
			}

			base.OnDestroy();
		}

		public void OnDisable()
		{
			// If the object is disabled mid-grab, the drag flag is cleared. A placed model is put
			// back under Location authority, and no request is sent from here.
			if (_manipulating)
			{
				_manipulating = false;
				if (locationSet)
					MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(this, model, LocationAuthority.Location, true);
			}
		}

		public void OnGrabStart()
		{
			_manipulating = true;
			// Set at grab start so LateUpdate stops pulling the model back to the camera while it
			// is dragged.
			locationSet = true;
			MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(this, model, LocationAuthority.Manipulator, true);
		}

		public void OnGrabEnd()
		{
			MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(this, model, LocationAuthority.Location, true);
			// Location authority is restored first. The routine then reads MapCoords only after
			// waiting a frame.
			StartCoroutine(OnGrabEndRoutine());
		}

		IEnumerator OnGrabEndRoutine()
		{
			yield return null;

			// A marker at or below ground is lifted by its negative relative altitude. Example:
			// altitude 95 with relative -5 becomes altitude 100 with relative 0. The routine then
			// waits another frame before reading the coordinates.
			if (MapCoords.RelativeAltitude <= 0f)
			{
				var groundedCoords = MapCoords;
				groundedCoords.Altitude -= MapCoords.RelativeAltitude;
				groundedCoords.RelativeAltitude -= MapCoords.RelativeAltitude;
				MonoBehaviourSingleton<LocationMapService>.Instance.UpdateLocation(this, groundedCoords);
				yield return null;
			}

			// The final coordinates are saved into the marker data before the request is sent, so
			// a restored marker reappears there.
			markerData.MarkerLocation = MapCoords;
			SendRequest();
			_manipulating = false;
			locationSet = true;
		}

		public void DestroyROIMarker()
		{
			Destroy(gameObject);
		}

		public void SetLinkVisualRender(bool status)
		{
			linkVisuals.LineDataSource.enabled = status;
		}

		private void ResetROIToDefault() {
			MonoBehaviourSingleton<LocationMapService>.Instance.SetLocatableAuthority(this, model, LocationAuthority.Transform, true);
			// Puts the model back in front of the camera under Transform authority and clears
			// locationSet, so LateUpdate resumes following the camera.
			model.position = TargetCam.transform.position + TargetCam.transform.forward * _offsetMultiplier;
			locationSet = false;
		}

		private void SendRequest()
		{
			switch (requestType) {
			case RequestType.ROI:
				SendROIRequest();
				break;
			case RequestType.PTZ:
				SendPTZRequest();
				break;
			}
		}

		public enum RequestType {
			ROI,
			PTZ
		}

		private void SendROIRequest()
		{
			// With no home-position receiver, home altitude is 0. Otherwise, for example, 120 with
			// a home pin at 100 sends 20.
			float homeAltitude = 0f;
			var homePosition = Device.MessageHandlerContainer.GetComponentInChildren<DeviceHomePositionMessageReceiver>();
			if (homePosition != null)
				homeAltitude = homePosition.HomePinAlt;

			float altitudeAboveHome = MapCoords.Altitude - homeAltitude;
			Device.SendROIRequest(MapCoords.Latitude, MapCoords.Longitude, altitudeAboveHome);
		}

		private void SendPTZRequest()
		{
			Vector3 toModel = model.position - TargetCam.transform.position;
			Vector3 mapForward = ActiveMap.Current.transform.forward;
			Vector3 flatToModel = Vector3.ProjectOnPlane(toModel, Vector3.up);
			Vector3 flatMapForward = Vector3.ProjectOnPlane(mapForward, Vector3.up);

			// Pan is the yaw from the map's flattened forward to the flattened camera-to-model
			// direction, wrapped into 0..360. Example: a yaw of -30 gives (360 - 30) % 360 = 330.
			float pan = (360f + Quaternion.FromToRotation(flatMapForward, flatToModel).eulerAngles.y) % 360f;
			Vector3 unpanned = Quaternion.Euler(0f, -pan, 0f) * toModel;
			// The pan is rotated out, and the remaining pitch against world forward is turned into
			// tilt. A model 10° above horizontal has euler x 350, so tilt is (360 - 350 + 30) %
			// 360 = 40.
			float tilt = (360f - Quaternion.FromToRotation(Vector3.forward, unpanned).eulerAngles.x + 30f) % 360f;

			// A tilt above 90 becomes 0 when the camera's euler x is below 180. Otherwise tilt is
			// clamped into 0..90.
			if (tilt > 90f && TargetCam.transform.rotation.eulerAngles.x < 180f)
				tilt = 0f;
			else
				tilt = Mathf.Clamp(tilt, 0f, 90f);

			Logger.Debug(this, $"Sending {pan}:{tilt}");

			Device?.SendPTZRequest(new Vector3(pan, tilt, 0f));
		}
	}
}
