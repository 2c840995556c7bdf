/*
 * Sends one file's bytes to a receiver over a new TCP connection. Run looks up the receiver's
 * address by connection id, connects to its announced port, and writes the request id, the length
 * and then the content. It then waits until the connection drops before releasing the client. Each
 * failure point raises OnFailed and stops.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using CalriNia.Services.MultiUser.Modules.Threading;






namespace CalriNia.Services.MultiUser.FileSharing
{
	public class ReliableFileSender : ManagedTcpTransmissionClient
	{
        public uint RequestId;
        public int ReceiverConnectionId;
        public int ReceiverPort;
        public byte[] FileContent;
        public override string Name => "Reliable File Sender";

		public ReliableFileSender(MultiUserService service) : base(service) { }

		public override async void Run()
		{
			try
			{
				//Start to send out file content over tcp client
				bool foundPersistentConnection = NetworkConnectionRegistry.TryGetPersistentConnectionById(ReceiverConnectionId, out NetworkConnection receiveConnection);
				if(!foundPersistentConnection)
				{
					// An unknown connection id fails before OnStarted is raised.
					OnFailed(new FailedArgs(this));
					return;
				}
				OnStarted();
				
				SerializedIpAddress receiverAddress = receiveConnection.IpAddress;
				// Replaces the connection's port with the receiver's file port. A value outside
				// 0–65535 makes Convert throw, and the outer catch reports it.
				receiverAddress.Port = Convert.ToUInt16(ReceiverPort);
				TcpClient = new TcpClient();
				// The client is registered here and unregistered in RemoveClient.
				NetworkingResources.AddTcpClient(TcpClient);
				try
				{
					await TcpClient.ConnectAsync(receiverAddress.IP, receiverAddress.Port);
				}
				catch(Exception e)
				{
					Service.DebugLogError(e.Message);
					OnFailed(new FailedArgs(this));
					return;
				}

				if(!TcpClient.Connected)
				{
					OnFailed(new FailedArgs(this));
					return;
				}
				SendFileContent();
				OnStopped();
			}
			catch(Exception e)
			{
				OnFailed(new FailedArgs(this, e));
			}
		}

		void SendFileContent()
		{
			try
			{
				NetworkStream stream = TcpClient.GetStream();
				//Send file request information
				byte[] byteId = SerializationProvider.ToBytes(RequestId);
				stream.Write(byteId, 0, byteId.Length);
				byte[] fileBytes = FileContent;
				byte[] fileLengthBytes = SerializationProvider.ToBytes(fileBytes.Length);
				stream.Write(fileLengthBytes, 0, fileLengthBytes.Length);
				stream.Write(fileBytes, 0, fileBytes.Length);
				stream.Flush();
				if(ClientDisconnected())
				{
					RemoveClient();
				}
			}
			catch(Exception)
			{
				// Releases the client, then rethrows so that Run's outer catch raises OnFailed.
				RemoveClient();
				throw;
			}
		}

		void RemoveClient()
		{
			if(TcpClient != null)
			{
				NetworkingResources.RemoveTcpClient(TcpClient);
			}
			try
			{
				TcpClient?.Dispose();
				TcpClient = null;
			}
			catch(Exception e)
			{
				Service.DebugLogError(e.Message);
			}
		}

		bool ClientDisconnected()
		{
			try
			{
				Service.DebugLog("Connection thread still connected, check if thread was started");
				// The loop polls every 50 ms and exits only when CheckIfTcpClientIsConnected
				// throws DisconnectedException, so this method only ever returns true.
				while(true)
				{
					Thread.Sleep(50);
					CheckIfTcpClientIsConnected();
				}
			}
			catch(DisconnectedException e)
			{
				string disconnectMessage = Name + ": " + e.Message + "\n\n" + e.StackTrace;
				Service.DebugLogWarning(disconnectMessage);
				return true;
			}
		}
	}
}
