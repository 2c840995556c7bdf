using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using Absorber.Protocol;
using Google.Protobuf;
using UnityEngine;

namespace _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider
{
	/// <summary>
	/// Data Provider Specific for Exernal Dynamic Devices (Gets data from another dynamic device in session)
	/// </summary>
	[CreateAssetMenu(fileName = "ExternalDeviceDataProvider", menuName = "ScriptableObjects/Headsets/ExternalDeviceDataProvider",
	                 order = 1)]
	public class ExternalDataProvider : HeadsetDataProvider
	{
		[SerializeField]
		protected string linkedDeviceId;

		private System.Collections.Generic.List<DataAction> _actions;

		protected override System.Collections.Generic.List<DataAction> DataActionList => _actions;

		/// <summary>
		///     Initial startup for Data Provider.  Sets the data actions used to forward data from the linked device
		/// </summary>
		public override void OnEnable()
		{
			// Position and rotation are not polled; they arrive through events once LinkDevice
			// finds the linked device.
			_actions = new System.Collections.Generic.List<DataAction>(){SendIDMessages,LinkDevice };


		}
		
		
		private UnityDeviceData _deviceData;
		/// <summary>
		///     Turns off data fetching
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();
			// The handlers are attached only after LinkDevice succeeds, so there is nothing to
			// detach before that.
			if(_deviceData == null) return;
			_deviceData.MessageEventDictionary[MessageId.OsprotoPosition] -= PositionUpdate;
			_deviceData.MessageEventDictionary[MessageId.OsprotoRotation] -= RotationUpdate;
		}

		private async void LinkDevice(CancellationToken token)
		{
			// The device manager is queried only after the scene is loaded.
			while (!SceneState.IsSceneLoaded && !token.IsCancellationRequested)
			{
				await Task.Delay(500, token);
			}


			// Retries every 500 ms until a device with linkedDeviceId is registered; an unknown id
			// keeps this loop running until cancellation.
			while (_deviceData == null && !token.IsCancellationRequested)
			{
				await Task.Delay(500, token);
				_deviceData = MonoBehaviourSingleton<DeviceManager>.Instance.GetDeviceDataById(linkedDeviceId);
			}

			// If cancellation arrives while the delay is not running, the loop exits with
			// _deviceData still null and these lines throw.
			_deviceData.MessageEventDictionary[MessageId.OsprotoPosition] += PositionUpdate;
			_deviceData.MessageEventDictionary[MessageId.OsprotoRotation] += RotationUpdate;
		}
		
		/// <summary>
		///     Sends the ID of the headset being tracked
		/// </summary>
		protected async void SendIDMessages(CancellationToken token)
		{
			while (!token.IsCancellationRequested)
			{

				await Task.Delay(1000, token);
				
				
				
				var msg = new Identification
				{
					Model           = "UNKOWN",
					ProtocolVersion = "-1",
					SensorType      = SensorType.Other,
					SerialNumber    = headset.SerialNum,

				};
				headset.ProcessMessage(MessageId.OsprotoIdentification,msg);
			}
		}

		/// <summary>
		///     Listens to position messages sent from the main device and forwards them to this device
		/// </summary>
		/// <param name="msg">position data from main device</param>
		protected void PositionUpdate(IMessage msg)
		{
			// A message that is not a Position is forwarded as null.
			var positionMsg = msg as Position;
			headset.ProcessMessage(MessageId.OsprotoPosition, positionMsg);
		}

		/// <summary>
		///     Listens to rotation messages sent from the main device and forwards them to this device
		/// </summary>
		/// <param name="msg">rotation data from main device</param>
		protected void RotationUpdate(IMessage msg)
		{

			headset.ProcessMessage(MessageId.OsprotoRotation, msg);
		}
	}
}
