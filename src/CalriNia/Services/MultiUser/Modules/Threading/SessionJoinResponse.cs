/*
 * Sends the host's answer to a join request over the requesting connection: the command is
 * serialized, framed with an int length prefix and written from a task-pool thread. A rejected
 * request closes the connection after the answer is written. A failed write is logged, and the
 * connection is closed if the registry still knows its TcpClient.
 */
using System;
using System.Net.Sockets;
using Cysharp.Threading.Tasks;
using CalriNia.VeldeLin.Definitions.Serialization;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
	public class SessionJoinResponse
	{
		protected NetworkConnection Connection;
		private MultiUserService _service;
		private BinarySerializationProvider _serializationProvider;
		private NetworkConnectionRegistry _networkConnectionRegistry => _service.NetworkConnectionRegistry;

		public string Name => "Join Session Responder";
		public TcpClient TcpClient => Connection.TcpClient;

		protected BinarySerializationProvider SerializationProvider
		{
			get
			{
				if (_serializationProvider == null)
				{
					_serializationProvider = _service.GetSerializationProvider();
				}
				return _serializationProvider;
			}
		}

		public SessionJoinResponse(MultiUserService service)
		{
			_service = service;
		}

		public async UniTask Send(JoinSessionResponseCommand joinResponseCommand)
		{
			Connection = joinResponseCommand.Connection;
			// Connection is stored before serializing so that CloseConnection can find the
			// TcpClient even when the write later fails.
			if (!joinResponseCommand.Serialize())
			{
				_service.DebugLogWarning("Failed to serialize session join response command.");
				return;
			}
			
			try
			{
				await SendResponseMessage(joinResponseCommand);
			}
			catch (DisconnectedException e)
			{
				var msg = $"{Name} client disconnected, closing connection.";
				_service.DebugLogWarning(msg);
				CloseConnection(LocalSocketError.ConnectionLost);
			}
			catch (Exception e)
			{
				_service.DebugLogWarning($"{Name}: Connection error, closing connection.");
				CloseConnection(LocalSocketError.UnknownException);
			}
		}

		private async UniTask SendResponseMessage(JoinSessionResponseCommand responseCommand)
		{
			await UniTask.Yield();
			// Moves the blocking stream write off the calling thread and onto the task pool.
			await UniTask.SwitchToTaskPool();
			var stream = TcpClient.GetStream();

			var bytes = responseCommand.Bytes;
			var sp = SerializationProvider;
			
			// bytes.Offset is the serialized length: for a 100-byte payload the prefix holds 100
			// and SizeofINT + 100 bytes are written, which LocalTcpReceiver reads back as a length
			// and then the payload.
			var compressedMsg = new ByteBuffer(sp.SizeofINT + bytes.Offset);
			var messageLength = sp.ToBytes(bytes.Offset);
			compressedMsg.Insert(messageLength); // offset incresed by sizeofInt
			compressedMsg.Insert(bytes);

			await stream.WriteAsync(compressedMsg.Array, 0, compressedMsg.Offset);
			await stream.FlushAsync();

			var responseType = responseCommand.ResponseType;

			if (responseType != SessionJoinResponseType.Accepted)
			{
				_service.DebugLog("Session was not accepted. Closing Connection");
				var connection = responseCommand.Connection;
				_service.CloseConnection(connection);
			}
			else
			{
				_service.DebugLog("Session accepted.");
			}
			
			var msg = $"{Name}: sent join response: {responseType}";
			_service.DebugLog(msg);
		}

		private void CloseConnection(LocalSocketError error)
		{
			switch (error)
			{
				case LocalSocketError.UnknownException:
					_service.DebugLogError("Could not send join session request response");
					break;

				case LocalSocketError.ConnectionLost:
					_service.DebugLogWarning("Client disconnected before we could answer the join request!");
					break;

				default:
					// Only the two errors that Send passes are handled; any other value throws
					// before the connection lookup.
					throw new ArgumentOutOfRangeException(nameof(error), error, null);
			}

			// Closes through the service only if the registry still holds this TcpClient, whether
			// persistent or temporary.
			if (_networkConnectionRegistry.TryGetConnectionByTcpClient(TcpClient, out var connection))
			{
				_service.DebugLog("Service closing connection...");
				_service.CloseConnection(connection);
			}
		}
	}
}
