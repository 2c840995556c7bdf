/*
 * Keeps a server-side list and streams its changes to clients over unnamed custom messages. A
 * subscriber sends a registration packet, and the publisher answers by creating a per-client
 * target and queueing an Insert for every current item. Each list mutation then queues one event
 * to every registered target. PublishSingleTick drains those queues and groups events into
 * batches. The subscriber parses each batch and raises OnListChanged for every event in the order
 * it arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using ZLogger;
using Unity.Collections;
using Unity.Netcode;
using UnityEngine;

namespace _Absorber.Core.Network.NetworkChannels
{
	/// <summary>
	/// Derived classes supply the payload size estimate through CalculateValueSize. The backing
	/// list is the authoritative copy, and each mutating IList member queues a matching event so
	/// subscribers can mirror it.
	/// </summary>
	[GenerateSerializationForGenericParameter(0)]
	[AbsLog]
	public abstract class NetworkDataChannelPublisher<T> : IList<T>, IDisposable where T : INetworkSerializable, IEquatable<T>, new()
	{
		private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkDataChannelPublisher<T>>);

		private static ILogger Logger => _loggerLazy.Value;

		private readonly NetworkManager _manager;
		/// <summary>
		/// One outgoing queue per registered client id; an entry is added on registration and
		/// dropped when that client disconnects.
		/// </summary>
		private readonly Dictionary<ulong, NetworkDataChannelPublisherTarget<T>> _activeClientChannels = new();
		private readonly List<T> _backingList = new();
		private int MessageHash { get; }
		private ushort ChannelId { get; }

		/// <summary>
		/// Must equal the subscriber's constant of the same name; it marks a packet as a
		/// registration request rather than a data batch.
		/// </summary>
		private const int RegistrationHash = 274593030;
		protected abstract int CalculateValueSize(in T valueToCalculate);

		protected NetworkDataChannelPublisher(
			int messageHash,
			ushort channelId)
		{
			MessageHash = messageHash;
			ChannelId = channelId;

			// Without a NetworkManager, or on a non-server, no handlers are attached, so no client
			// can register and mutations reach no one.
			if (NetworkManager.Singleton == null)
			{
				Logger
					.ZLogError($"Could not load network singleton. {GetType().Name} will not function");
				return;
			}

			_manager = NetworkManager.Singleton;

			if (!_manager.IsServer)
			{
				Logger
					.ZLogError($"Only the server can be a publisher for this channel");
				return;
			}

			_manager.CustomMessagingManager.OnUnnamedMessage += OnSubscriberRegistered;
			_manager.OnClientDisconnectCallback += OnClientDisconnected;
		}

		/// <summary>
		/// Runs at subsystem registration so that, when static fields survive between play
		/// sessions, a logger created in an earlier session is replaced.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new(ZLog.GetLogger<NetworkDataChannelPublisher<T>>);
			}
		}

		/// <summary>
		/// Meant to be called once per tick. The server's own local client gets its whole queue at
		/// once, while each remote client gets at most one batch.
		/// </summary>
		public void PublishSingleTick()
		{
			foreach (var clientChannel in _activeClientChannels.Values)
			{
				if (clientChannel.IsLoopback)
				{
					clientChannel.SendAllMessages();
				}
				else
				{
					clientChannel.TickMessage();
				}
			}
		}

		private int CalculateMessageSize(in NetworkListEvent<T> evt)
		{
			// Estimates an event's serialized size: its type and index plus the value size
			// reported by the derived class.
			const int fixedHeader =
				sizeof(NetworkListEvent<T>.EventType)
				+ sizeof(int);

			return fixedHeader + CalculateValueSize(evt.Value);
		}

		private void OnClientDisconnected(ulong clientId)
		{
			_activeClientChannels.Remove(clientId);
		}

		/// <summary>
		/// The registration payload is read in order: registration hash, message hash, channel id.
		/// Any mismatch means the packet belongs to another channel or is not a registration, so it
		/// is ignored.
		/// </summary>
		private void OnSubscriberRegistered(ulong clientId, FastBufferReader reader)
		{
			if (_manager == null)
			{
				return;
			}

			reader.ReadValueSafe(out int hash);
			if (hash != RegistrationHash)
			{
				return;
			}

			reader.ReadValueSafe(out int messageHash);
			if (messageHash != MessageHash)
			{
				return;
			}

			reader.ReadValueSafe(out ushort channelId);
			if (channelId != ChannelId)
			{
				return;
			}

			// A repeated registration from the same client is ignored, so its initial snapshot is
			// not replayed twice.
			if (_activeClientChannels.ContainsKey(clientId))
			{
				return;
			}

			var channel = new NetworkDataChannelPublisherTarget<T>(clientId, MessageHash, ChannelId);
			_activeClientChannels[clientId] = channel;

			// Replays the current contents as Insert events at ascending indices, so the new
			// subscriber rebuilds the list before any change queued after it.
			for (var i = 0; i < _backingList.Count; i++)
			{
				var listEvent = new NetworkListEvent<T>
				{
					Index = i,
					Value = _backingList[i],
					Type = NetworkListEvent<T>.EventType.Insert
				};
				channel.EnqueueMessage(listEvent, CalculateMessageSize(listEvent));
			}
		}

		private void EnqueueMessageToAll(NetworkListEvent<T> message)
		{
			// The size is computed once and shared by all targets.
			var messageSize = CalculateMessageSize(message);
			foreach (var channel in _activeClientChannels.Values)
			{
				channel.EnqueueMessage(message, messageSize);
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			return _backingList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public void Add(T item)
		{
			var index = _backingList.Count;
			_backingList.Add(item);

			var listEvent = new NetworkListEvent<T>
			{
				Index = index,
				Value = item,
				Type = NetworkListEvent<T>.EventType.Add
			};

			EnqueueMessageToAll(listEvent);
		}

		public void Clear()
		{
			// The Clear event carries the default Index and Value.
			_backingList.Clear();

			var listEvent = new NetworkListEvent<T>
			{
				Type = NetworkListEvent<T>.EventType.Clear
			};

			EnqueueMessageToAll(listEvent);
		}

		public bool Contains(T item)
		{
			return _backingList.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			_backingList.CopyTo(array, arrayIndex);
		}

		public bool Remove(T item)
		{
			// The index is taken before removal because the event carries the position the item
			// occupied; Remove drops the first match, which is the same element IndexOf found.
			var index = _backingList.IndexOf(item);
			if (index < 0)
			{
				return false;
			}

			_backingList.Remove(item);

			var listEvent = new NetworkListEvent<T>
			{
				Index = index,
				Type = NetworkListEvent<T>.EventType.RemoveAt,
				Value = item
			};

			EnqueueMessageToAll(listEvent);
			return true;
		}

		public int Count => _backingList.Count;
		public bool IsReadOnly => false;


		public int IndexOf(T item)
		{
			return _backingList.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			_backingList.Insert(index, item);

			var listEvent = new NetworkListEvent<T>
			{
				Index = index,
				Value = item,
				Type = NetworkListEvent<T>.EventType.Insert
			};

			EnqueueMessageToAll(listEvent);
		}

		public void RemoveAt(int index)
		{
			// Reading the item first gives the event its value, and an out-of-range index throws
			// before anything changes or is queued.
			var item = _backingList[index];
			_backingList.RemoveAt(index);

			var listEvent = new NetworkListEvent<T>
			{
				Index = index,
				Type = NetworkListEvent<T>.EventType.RemoveAt,
				Value = item
			};

			EnqueueMessageToAll(listEvent);
		}

		public T this[int index]
		{
			get => _backingList[index];
			set
			{
				_backingList[index] = value;

				var listEvent = new NetworkListEvent<T>
				{
					Index = index,
					Value = value,
					Type = NetworkListEvent<T>.EventType.Value
				};
				EnqueueMessageToAll(listEvent);
			}
		}

		/// <summary>
		/// Clears the local list and detaches the handlers; no Clear event is sent.
		/// </summary>
		public void Dispose()
		{
			_backingList.Clear();
			_activeClientChannels.Clear();

			if (_manager != null)
			{
				if (_manager.CustomMessagingManager != null)
				{
					_manager.CustomMessagingManager.OnUnnamedMessage -= OnSubscriberRegistered;
				}

				_manager.OnClientDisconnectCallback -= OnClientDisconnected;
			}
		}
	}

	[GenerateSerializationForGenericParameter(0)]
	internal class NetworkDataChannelPublisherTarget<T> where T : INetworkSerializable, IEquatable<T>
	{
		/// <summary>
		/// Added to a batch's estimated size to size the send buffer.
		/// </summary>
		private const int HeaderSize = 12;
		/// <summary>
		/// Batches are kept below this many estimated bytes so they can be sent without
		/// fragmentation.
		/// </summary>
		private const int DefaultNonFragmentedMessageMaxSize = 1284;

		private readonly NetworkManager _manager;
		private readonly Queue<QueueEvent> _actionQueue = new();
		private ulong ClientNetworkId { get; }
		private int MessageHash { get; }
		private ushort ChannelId { get; }
		public bool IsLoopback { get; }


		public NetworkDataChannelPublisherTarget(
			ulong clientId,
			int messageHash,
			ushort channelId)
		{
			ClientNetworkId = clientId;
			MessageHash = messageHash;
			ChannelId = channelId;
			_manager = NetworkManager.Singleton;
			// True when the target is the server's own local client, as on a host.
			IsLoopback = _manager.LocalClientId == clientId;
		}

		public void EnqueueMessage(NetworkListEvent<T> message, int messageSize)
		{
			_actionQueue.Enqueue(new QueueEvent(message, messageSize));
		}

		/// <summary>
		/// Builds one batch. The first queued event is always taken, and more follow while the
		/// running total plus the next size stays under 1284. With sizes 700, 500 and 200, the 700
		/// and 500 events are taken for a total of 1200. Adding 200 would reach 1400, so a
		/// 1200-byte batch is sent and the 200 waits. A batch reaches 1284 only when its single
		/// first event is that large, and only then is fragmented delivery used.
		/// </summary>
		public void TickMessage()
		{
			if (_manager == null || !_manager.IsServer || _actionQueue.Count == 0)
			{
				return;
			}

			var blockSize = 0;
			var messageList = new List<NetworkListEvent<T>>();

			while (_actionQueue.Count != 0 && (blockSize == 0 || _actionQueue.Peek().size + blockSize < DefaultNonFragmentedMessageMaxSize))
			{
				var evt = _actionQueue.Dequeue();
				messageList.Add(evt.evt);
				blockSize += evt.size;
			}

			var isFragmented = blockSize >= DefaultNonFragmentedMessageMaxSize;
			PublishToTarget(messageList, blockSize, isFragmented);
		}

		/// <summary>
		/// Repeats TickMessage until the queue is empty or the manager is gone or no longer the
		/// server.
		/// </summary>
		public void SendAllMessages()
		{
			while (true)
			{
				if (_manager == null || !_manager.IsServer || _actionQueue.Count == 0)
				{
					return;
				}

				TickMessage();
			}
		}

		/// <summary>
		/// Wire layout: message hash, channel id, event count, then for each event its type, index
		/// and serialized value. The subscriber reads these fields in the same order.
		/// </summary>
		private void PublishToTarget(List<NetworkListEvent<T>> messageList, int blockSize, bool isFragmented)
		{
			var size = HeaderSize + blockSize;
			using var wb = new FastBufferWriter(size, Allocator.Temp);
			wb.TryBeginWrite(HeaderSize + blockSize);
			{
				wb.WriteValue(MessageHash);
				wb.WriteValue(ChannelId);
				wb.WriteValue(messageList.Count);
				foreach (var evt in messageList)
				{
					wb.WriteValue(evt.Type);
					wb.WriteValue(evt.Index);
					var value = evt.Value;
					NetworkVariableSerialization<T>.Write(wb, ref value);
				}
			}

			NetworkUnnamedMessageUtils.SendMessageToTarget(
				ClientNetworkId,
				wb,
				isFragmented ? NetworkDelivery.ReliableFragmentedSequenced : NetworkDelivery.ReliableSequenced);
		}

		private readonly record struct QueueEvent(NetworkListEvent<T> evt, int size);
	}

	/// <summary>
	/// Receives messages from a NetworkDataChannelPublisher
	/// </summary>
	[GenerateSerializationForGenericParameter(0)]
	[AbsLog]
	public class NetworkDataChannelSubscriber<T> where T : INetworkSerializable, IEquatable<T>, IDisposable, new()
	{
		private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<NetworkDataChannelSubscriber<T>>);

		private static ILogger Logger => _loggerLazy.Value;

		private readonly NetworkManager _manager;
		public ulong ClientNetworkId { get; }
		private int MessageHash { get; }
		private ushort ChannelId { get; }

		public event Action<NetworkListEvent<T>> OnListChanged;

		private const int RegistrationHash = 274593030;
		/// <summary>
		/// Ten bytes: registration hash, message hash and channel id, which is exactly the
		/// registration payload.
		/// </summary>
		private const int HeaderSize = sizeof(int) + sizeof(int) + sizeof(ushort);

		protected NetworkDataChannelSubscriber(
			ulong clientNetworkId,
			int messageHash,
			ushort channelId)
		{
			ClientNetworkId = clientNetworkId;
			MessageHash = messageHash;
			ChannelId = channelId;

			if (NetworkManager.Singleton == null)
			{
				Logger
					.ZLogError($"Could not load network singleton. {GetType().Name} will not function");
				return;
			}

			_manager = NetworkManager.Singleton;

			_manager.CustomMessagingManager.OnUnnamedMessage += OnMessageReceived;
			// The receive handler is attached before registering, so the publisher's snapshot
			// batches have a listener.
			SubscribeToChannel();
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void OnRuntimeInitializeOnLoadMethod()
		{
			if (_loggerLazy.IsValueCreated)
			{
				_loggerLazy = new(ZLog.GetLogger<NetworkDataChannelSubscriber<T>>);
			}
		}

		private void SubscribeToChannel()
		{
			if (_manager == null)
			{
				return;
			}

			using var wr = new FastBufferWriter(HeaderSize, Allocator.Temp);
			wr.TryBeginWrite(HeaderSize);
			{
				wr.WriteValue(RegistrationHash);
				wr.WriteValue(MessageHash);
				wr.WriteValue(ChannelId);
			}

			NetworkUnnamedMessageUtils.SendMessageToServer(wr, NetworkDelivery.ReliableSequenced);
		}

		private void OnMessageReceived(ulong clientId, FastBufferReader reader)
		{
			// Only batches sent by the server are handled; the reads below follow the publisher's
			// write layout.
			if (_manager == null || clientId != NetworkManager.ServerClientId)
			{
				return;
			}

			reader.ReadValueSafe(out int messageHash);
			if (messageHash != MessageHash)
			{
				return;
			}

			reader.ReadValueSafe(out ushort channelId);
			if (channelId != ChannelId)
			{
				return;
			}

			reader.ReadValueSafe(out int messageCount);
			// All events are parsed before any is raised, so a read that throws partway through
			// raises none of them.
			var messages = new List<NetworkListEvent<T>>();
			for (int i = 0; i < messageCount; i++)
			{
				reader.ReadValueSafe(out NetworkListEvent<T>.EventType type);
				reader.ReadValueSafe(out int index);

				// A fresh instance serves as the target the serializer reads into.
				var value = new T();
				NetworkVariableSerialization<T>.Read(reader, ref value);

				messages.Add(new NetworkListEvent<T>
				{
					Index = index,
					Type = type,
					Value = value
				});
			}

			messages.ForEach(x => OnListChanged?.Invoke(x));
		}

		public void Dispose()
		{
			OnListChanged = null;

			if (_manager != null && _manager.CustomMessagingManager != null)
			{
				_manager.CustomMessagingManager.OnUnnamedMessage -= OnMessageReceived;
			}
		}
	}
}
