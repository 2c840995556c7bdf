using System.Collections.Generic;
using System.Net;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Managers.ServerConnection;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.Device;
using Absorber.Protocol;
using Google.Protobuf;
using UnityEngine;
using IServerConnection = _Absorber.Core.Managers.ServerConnection.IServerConnection;

namespace _Absorber.Infrastructure.AbsorberApp.HeadSets.DataProvider.Abstract
{
	/// <summary>
	/// HeadSet Component which is attached to devices in the scene.
	/// Manages data sources together in one place
	/// </summary>
    public class AbsorberHeadset : MonoBehaviour
	{
		public string DeviceId { get; protected set; }

		public string SerialNum { get; protected set; }

		public IPEndPoint EndPoint { get; protected set; }
		
		public AbsorberEventHandler HeadsetEvents { get; protected set; }

		[SerializeField]
		public List<HeadsetDataProvider> dataProviders = new List<HeadsetDataProvider>();

		protected virtual void Awake()
		{
			HeadsetEvents = gameObject.AddComponent<AbsorberEventHandler>();
		}

		protected virtual void Start()
		{
			
		}

		/// <summary>
		///     Updates the Ip Endpoint used when forwarding data to other devices in session
		/// </summary>
		/// <param name="ip">string values of an ip address</param>
		/// <param name="port">integer value of a port</param>
		public void UpdateEndPoint(string ip, int port)
		{
			// IPAddress.Parse throws on a string that is not a valid address.
			EndPoint = new IPEndPoint(IPAddress.Parse(ip), port);
		}

		/// <summary>
		///     Sends the message out through the connection and, once the scene is loaded, passes it to the
		///     device manager to update the device data associated at that device id
		/// </summary>
		/// <param name="msgType">Message Type of the data (Ident,Position,Rotation,etc)</param>
		/// <param name="message">IMessage type object holding the data.</param>
		public virtual void ProcessMessage(MessageId msgType, IMessage message)
		{
			var msg = new IServerConnection.AbsorberMessage
			{
				deviceId = DeviceId
			};

			// The endpoint travels in metadata so the device manager sees the same source as the
			// outgoing send.
			msg.metadata["endpoint"] = EndPoint;

			// Every message is sent out, even before the scene is loaded; only the local device
			// manager update waits for the scene.
			MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendMessageOut(msgType,
				DeviceId, message, EndPoint);
			if (Core.Managers.Scene.SceneState.IsSceneLoaded)
			{
				// Before the scene loads the message still goes out on the connection, but the
				// device registry is not updated.
				MonoBehaviourSingleton<DeviceManager>.Instance.MessageReceivedHandler(msg, message);
			}
		}
	}
}
