/*
 * Forwards position fixes raised on the headset's PositionMessage event as network messages.
 * StartDataActions runs Init first and synchronously; it sets the connection's filtered id to this
 * headset and subscribes OnPositionMessageRecieved, which stores each fix in _lastMessage. The
 * three async loops each wait until a fix has arrived. They then send an identification every
 * second, the battery level every five seconds, and on each position tick the latest fix plus a
 * rotation derived from its heading. _lastMessage is the state they share, and PositionFetcher
 * clears it after sending.
 */
using System.Threading;
using System.Threading.Tasks;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.Device;
using Absorber.Protocol;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;
using Position = Absorber.Protocol.Position;

namespace _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider
{
	/// <summary>
	/// Data Provider Specific for Softmobile Devices (Gets data from Device GPS/Imu)
	/// </summary>
	[CreateAssetMenu(fileName = "InternalDataProvider", menuName = "ScriptableObjects/Headsets/InternalDataProvider",
	                 order = 1)]
	public class InternalDataProvider : HeadsetDataProvider
	{
		[SerializeField]
		private float _positionUpdateDelay = 0.25f;
		
		[SerializeField]
		private float _batteryUpdateDelay = 5.0f;
		
		private System.Collections.Generic.List<DataAction> _actions;
		/// <summary>
		/// The event handler sets this and PositionFetcher clears it, so a non-null value means a
		/// fix that has not been sent yet.
		/// </summary>
		private Position _lastMessage;

		protected override System.Collections.Generic.List<DataAction> DataActionList => _actions;

		/// <summary>
		///     Initial startup for Data Provider.  Sets the data actions
		/// </summary>
		public override void OnEnable()
		{
			// Init must stay first, because it subscribes to the event that the other three wait
			// on.
			_actions = new System.Collections.Generic.List<DataAction>(){Init,SendIDMessages, BatteryFetcher, PositionFetcher};
		}

		/// <summary>
		///     Turns off data fetching
		/// </summary>
		public override void OnDestroy()
		{
			// The null-conditional calls cover a provider whose headset was never set.
			headset?.HeadsetEvents?.UnsubscribeToEvent(EventType.PositionMessage, OnPositionMessageRecieved);
			
			base.OnDestroy();
		}
		
		private void Init(CancellationToken token)
		{
			MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.FilteredId = headset.DeviceId;
			headset.HeadsetEvents.SubscribeToEvent(EventType.PositionMessage, OnPositionMessageRecieved);
		}

		private async void SendIDMessages(CancellationToken token)
		{
			// PositionFetcher clears _lastMessage after sending, so this one-second poll can miss
			// a fix and keep waiting for a later one.
			await AwaitFirstPositionMessage(token);
			
			while (!token.IsCancellationRequested)
			{
			
				await Task.Delay(System.TimeSpan.FromSeconds(1),token);
				var headsetName = "";

				var msg = new Identification
				{
					Model           = "UNKOWN",
					ProtocolVersion = "-1",
					SensorType      = SensorType.Phone,
					SerialNumber    = headset.SerialNum,
					Name            = headsetName
				};
				headset.ProcessMessage(MessageId.OsprotoIdentification,msg);
			}
		}

		/// <summary>
		///     Start fetching battery data from device, then sends the information to the localdevice manager
		/// </summary>
		private async void BatteryFetcher(CancellationToken token)
		{
			await AwaitFirstPositionMessage(token);
			while (!token.IsCancellationRequested)
			{
				await Task.Delay(System.TimeSpan.FromSeconds(_batteryUpdateDelay),token);
				
				
				var msg = new global::Absorber.Protocol.BatteryStatus
				{
					Current             = -1f,
					RemainingPercentage = SystemInfo.batteryLevel * 100,
					Voltage             = -1f
				};

				headset.ProcessMessage(MessageId.OsprotoBatteryStatus, msg);
				
			}
		}
		
				/// <summary>
		///     Start fetching position data from device then sends the position information to the localdevice manager
		/// </summary>
		private async void PositionFetcher(CancellationToken token)
		{
			await AwaitFirstPositionMessage(token);
			while (!token.IsCancellationRequested)
			{
				if (_lastMessage != null)
				{
					
					headset.ProcessMessage(MessageId.OsprotoPosition, _lastMessage);

					// Heading becomes a rotation about the Z axis only; a heading of 90 gives
					// roughly x 0, y 0, z 0.707, w 0.707.
					var orientation = Quaternion.Euler(0,0,_lastMessage.Heading);

					var quatMsg = new Rotation
					{
						Qx = orientation.x,
						Qy = orientation.y,
						Qz = orientation.z,
						Qw = orientation.w
					};
					
					headset.ProcessMessage(MessageId.OsprotoRotation, quatMsg);
					// Clearing the fix stops the same position from being sent again on the next
					// tick.
					_lastMessage = null;
				}
				
				// The default 0.25 s gives 250 ms between checks. This delay does not take the
				// token, so the loop notices cancellation only at its next while check.
				await Task.Delay((int)(_positionUpdateDelay * 1000));
			}
		}

		private void OnPositionMessageRecieved(AbsorberEventData e)
		{
			// A payload that is not a Position makes the cast yield null, which clears any pending
			// fix.
			_lastMessage = e.Data as Position;
		}
		
		private async Task AwaitFirstPositionMessage(CancellationToken token)
		{
			// Returns on either a fix or cancellation; callers then re-check the token in their
			// own loops.
			while (!token.IsCancellationRequested)
			{
				if (_lastMessage != null)
				{
					break;
				}

				await Task.Delay(1000);
				
			}
		}
	}
}
