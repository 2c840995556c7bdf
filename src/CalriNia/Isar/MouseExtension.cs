/*
 * Decodes mouse messages that arrive on a data channel and raises events with the result. Each
 * payload starts with a 32-bit message type. A state change carries a boolean saying whether a
 * mouse is present. A data update carries buttons, position, delta, click count and scroll, which
 * are written into one cached MouseState that is passed to subscribers. That cached state is
 * replaced with a default one on each connect.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;

namespace CalriNia.Isar
{
	public class MouseExtension : DataChannel
	{
		/// <summary>
		/// Holds the latest decoded values; each data update overwrites its fields one by one
		/// before raising MouseStateUpdated.
		/// </summary>
		private MouseState _mouseState;

		public event Action<MouseState> MouseStateUpdated;

		public event Action<bool> MouseDetected;
		
		internal enum MessageType
		{
			StateChanged,
			DataUpdate,
		}

		private static string Name = "com.calrinia.mouse";
		private static CalriNia.Isar.Native.IsarVersion Version = new CalriNia.Isar.Native.IsarVersion(1, 0, 0);

		[DataChannelRegistration]
		public static void RegisterDataChannel()
		{
			DataChannelManager.RegisterDataChannel(
				new DataChannelDescription(
					typeof(MouseExtension),
					Name,
					Version,
					Native.ChannelPriority.Regular,
					false,
					false));
		}

		/// <summary>
		/// Resets the cached state before the base class handles the change, so a new connection
		/// does not start from the last connection's values.
		/// </summary>
		protected override void OnConnectedChanged(bool connected)
		{
			if(connected)
			{
				_mouseState = new MouseState();
			}

			base.OnConnectedChanged(connected);
		}

		protected override void OnDataReceived(byte[] data)
		{
			int position = 0;

			// Values are read in the platform's byte order, starting with the message type at
			// offset 0.
			MessageType message = (MessageType)BitConverter.ToInt32(data, position);
			position += sizeof(int);

			// Message types other than the two handled ones match no case and are ignored.
			switch(message)
			{
				case MessageType.StateChanged:
				{
					bool mouseDetected = BitConverter.ToBoolean(data, position);
					MouseDetected?.Invoke(mouseDetected);
					break;
				}

				case MessageType.DataUpdate:
				{
					// Sum of the expected layout: 4-byte type + 2-byte buttons + 8-byte position +
					// 8-byte delta + 2-byte click count + 8-byte scroll = 32 bytes; shorter
					// payloads are dropped without an event.
					const int MinMessageSize = 32;

					if (data.Length < MinMessageSize)
					{
						return;
					}

					// bit mask
					UInt16 buttons = BitConverter.ToUInt16(data, position);
					position += sizeof(UInt16);

					_mouseState.buttons = buttons;

					// position
					float posx = BitConverter.ToSingle(data, position);
					position += sizeof(float);

					float posy = BitConverter.ToSingle(data, position);
					position += sizeof(float);

					_mouseState.position = new Vector2(posx, posy);

					// delta
					float deltax = BitConverter.ToSingle(data, position);
					position += sizeof(float);

					float deltay = BitConverter.ToSingle(data, position);
					position += sizeof(float);

					_mouseState.delta = new Vector2(deltax, deltay);

					// click count
					UInt16 count = BitConverter.ToUInt16(data, position);
					position += sizeof(UInt16);

					_mouseState.clickCount = count;

					// scroll
					float scrollposx = BitConverter.ToSingle(data, position);
					position += sizeof(float);

					float scrollposy = BitConverter.ToSingle(data, position);
					position += sizeof(float);

					_mouseState.scroll = new Vector2(scrollposx, scrollposy);

					MouseStateUpdated?.Invoke(_mouseState);
					break;
				}
			}
		}
	}
}
