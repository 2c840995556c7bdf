/*
 * Feeds an Android handheld's own sensors into its headset. On enable it starts the location
 * service and compass; once StartDataActions runs, three looping tasks send an identification
 * every second, the GPS position with compass heading, and the gyro attitude as a quaternion, each
 * through the headset's ProcessMessage. On any device type other than Handheld the action list is
 * empty, so starting the provider does nothing. The loops share only the base class's cancellation
 * token and stop when it is cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract;
using Absorber.Protocol;
using UnityEngine;
using static UnityEngine.Input;

namespace _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider
{
	/// <summary>
	/// Data Provider Specific for Android Headsets (Gets data from Headset GPS/Imu)
	/// </summary>
	[CreateAssetMenu(fileName = "InternalDataProvider", menuName = "ScriptableObjects/Headsets/AndroidInternalDataProvider", order = 1)]
	public class AndroidInternalDataProvider :HeadsetDataProvider
	{
		/// <summary>
		/// Passed to location.Start as both the desired accuracy and the update distance, in
		/// metres.
		/// </summary>
		[SerializeField]
		private float _meterAccuracy = 10f;

		[SerializeField]				 
		private float _positionUpdateDelay = 0.25f;
		
		[SerializeField]
		private float _rotationUpdateDelay = 0.3f;

		private System.Collections.Generic.List<DataAction> _actions;
		
		protected override System.Collections.Generic.List<DataAction> DataActionList => _actions;

		/// <summary>
		///     Initial startup for Data Provider.  Sets values and initialized the sensors on the mobile device
		/// </summary>
		public override void OnEnable()
		{
			if (SystemInfo.deviceType != DeviceType.Handheld)
			{
				// The list is empty rather than null because StartDataActions iterates it.
				_actions = new System.Collections.Generic.List<DataAction>();
				return;
			}
			
			_actions = new System.Collections.Generic.List<DataAction>(){SendIDMessages, PositionFetcher, RotationFetcher };
			
			// Init is async void and is not awaited, so OnEnable returns while location startup is
			// still polling.
			Init();
		}
		
		/// <summary>
		///     Turns on the compass and starts position collection on the device.
		///     Times out if location doesn't register after 20 sec.
		/// </summary>
		private async void Init()
		{
			if (SystemInfo.deviceType != DeviceType.Handheld)
			{
				return;
			}
			
			if (!location.isEnabledByUser)
			{
				return;
			}

			location.Start(_meterAccuracy, _meterAccuracy);

			// Polls once a second, up to 20 times; if the status is still Initializing after the
			// 20th, maxWait is 0 and the check below returns without enabling the compass.
			var maxWait = 20;

			while (location.status == LocationServiceStatus.Initializing && maxWait > 0)
			{
				await Task.Delay(1000);
				maxWait--;
			}

			if (maxWait < 1 || location.status == LocationServiceStatus.Failed)
			{
				return;
			}

			// PositionFetcher reads its heading from compass.trueHeading, so the heading is only
			// meaningful once this line has run.
			compass.enabled = true;
		}
		
		/// <summary>
		///     Turns off data fetching
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			location.Stop();
		}
		
		private async void SendIDMessages(CancellationToken token)
		{
			
			while (!token.IsCancellationRequested)
			{
				await Task.Delay(System.TimeSpan.FromSeconds(1),token);
				
				var headsetName = "";
			
				var msg = new Identification
				{
					Model = "UNKOWN",
					ProtocolVersion = "-1",
					SensorType = SensorType.Phone,
					SerialNumber = headset.SerialNum,
					Name = headsetName
				};
				headset.ProcessMessage(MessageId.OsprotoIdentification,msg);
			}
		}
		
				/// <summary>
		///     Start fetching position data from device then sends the position information to the localdevice manager
		/// </summary>
		private async void PositionFetcher(CancellationToken token)
		{
			// The status is checked only once, at start. If the service is Stopped or Failed when
			// the actions start, this task ends at once and never sends positions.
			if (location.status == LocationServiceStatus.Running || location.status == LocationServiceStatus.Initializing)
			{
				while (!token.IsCancellationRequested)
				{
					// With the default 0.25 s this gives about four messages a second; cancelling
					// the token also cancels the pending delay.
					await Task.Delay(System.TimeSpan.FromSeconds(_positionUpdateDelay),token);

					// While the service is still Initializing, loop iterations pass without
					// sending anything.
					if (location.status == LocationServiceStatus.Running)
					{
						var msg = new Position
						{
							Latitude  = location.lastData.latitude,
							Longitude = location.lastData.longitude,
							Altitude  = location.lastData.altitude,
							Heading   = compass.trueHeading
						};

						headset.ProcessMessage(MessageId.OsprotoPosition, msg);
						
					}
				}
			}
		}

		private async void RotationFetcher(CancellationToken token)
		{
			if (location.status == LocationServiceStatus.Running || location.status == LocationServiceStatus.Initializing)
			{
				while (!token.IsCancellationRequested)
				{
					// With the default 0.3 s this gives about three rotation messages a second.
					await Task.Delay(System.TimeSpan.FromSeconds(_rotationUpdateDelay),token);

					if (location.status == LocationServiceStatus.Running)
					{
						var msg = new Rotation
						{
							Qw = gyro.attitude.w,
							Qx = gyro.attitude.x,
							Qy = gyro.attitude.y,
							Qz = gyro.attitude.z,
						};
						

						headset.ProcessMessage(MessageId.OsprotoRotation, msg);
						
					}
				}
			}
		}
	}
}
