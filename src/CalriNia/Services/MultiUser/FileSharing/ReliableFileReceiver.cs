/*
 * Receives one shared file from the host over a dedicated TCP connection. Run reserves a port from
 * the file transfer range, listens on it, and sends the request with that port to the host. It
 * then waits for the host to connect. Accepted checks the request id, reads a length-prefixed
 * payload and raises progress and completion through the two callbacks. The port and listener live
 * in a FileReceiverResources object, which the finally block of Run releases.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using CalriNia.Services.MultiUser.Modules.Threading;





namespace CalriNia.Services.MultiUser.FileSharing
{
	public class ReliableFileReceiver : ManagedTcpTransmissionClient
	{
        private const int TRANSFER_FINISHED = 1;
		private Stopwatch _connectionTimer = new Stopwatch();
        public LocalSharedContentRequest ContentRequest;
        public Action<FileReceiverArgs> ContentReceived;
        public Action<float, LocalSharedContentRequest> ContentProgressed;
        /// <summary>
        /// Reads through ContentRequest, so the request must be assigned before Run or Accepted use
        /// it.
        /// </summary>
        public uint RequestId => ContentRequest.RequestId;
		/// <summary>
		/// A direct cast: it throws InvalidCastException when the current file sharing sub-service
		/// is not the local one.
		/// </summary>
		private LocalFileSharingSubService _fileSharingService => (LocalFileSharingSubService)Service.LocalSubServices.FileSharing;
		public LocalFileSharingSubService FileSharingService => _fileSharingService;
		private PortRangeHandler _fileSharingPortRangeHandler => _fileSharingService.FileTransferPortRangeHandler;
        private FileReceiverResources _resources = null;
        /// <summary>
        /// Ten polls of 500 ms each give the host about five seconds to connect.
        /// </summary>
        int _numTrials = 10; 
        public override TcpClient TcpClient
        {
	        // The getter returns null before Run or after release, but the setter throws
	        // NullReferenceException while no resources exist.
	        get => _resources == null ? null : _resources.TcpClient;
	        set => _resources.TcpClient = value;
        }
        public override string Name => "Reliable File Receiver";
        public ReliableFileReceiver(MultiUserService service) : base(service) { }
        
        
        ~ReliableFileReceiver()
		{
			if(_connectionTimer != null)
			{
				_connectionTimer.Stop();
				_connectionTimer = null; 
			}
			try
			{
				// Exceptions are swallowed here because the receiver may already be half torn down
				// when it is finalized.
				_resources?.Release();
			}
			catch(Exception){}
			_resources = null; 
		}
		
		public override async void Run()
		{
			DebugLogWarning(Name + " starting...");
			_resources = new FileReceiverResources(this);
			try
			{
				// The port is checked with IsValidPort rather than caught as an exception. Failure
				// raises OnFailed and returns, and the finally block still releases the resources.
				int fileTransferPort = _fileSharingPortRangeHandler.TryGetFreePort();
				if (!_fileSharingPortRangeHandler.IsValidPort(fileTransferPort))
				{
					FailedArgs failedArgs = new FailedArgs(this, LocalSocketError.NoFreePortAvailable.ToString());
					string abortLog = Name + ": Failed to find free port for file transfer. " + Name + " thread stopped.";
					Service.DebugLogError(abortLog);
					OnFailed(failedArgs);
					return;
				}

				// Recorded before the listener is created, so Release hands the port back even if
				// a later step throws.
				_resources.AddPort(fileTransferPort);

				IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, fileTransferPort);
				TcpListener tcpListener = new TcpListener(endPoint);

				_resources.AddTcpListener(tcpListener);
				tcpListener.Start();

				_connectionTimer.Restart();
				// The host is told the port only after the listener has started, so its connection
				// attempt can be accepted.
				_fileSharingService.SendReceiveSharedContentRequest(ContentRequest, fileTransferPort);

				OnStarted();
				while(!IsExited)
				{
					bool pendingTcpRequests = tcpListener.Pending();
					if(!pendingTcpRequests)
					{
						if(_numTrials > 0)
						{
							await Task.Delay(500);
							_numTrials--;
							continue;
						}
						Service.DebugLogError("Failed to get file content connection!");
						return; 
					}
					// Accepting runs on a callback. Run stays alive until IsWaiting clears or the
					// thread exits, and only then does its finally block release the listener and
					// port.
					tcpListener.BeginAcceptSocket(Accepted, tcpListener);
					await UniTask.WaitUntil(
						() => !IsWaiting || IsExited,
						PlayerLoopTiming.Update);
					return;
				}
			}
			catch(DisconnectedException e)
			{
				OnDisconnected(new FailedArgs(this, e));
			}
			catch(ThreadAbortException)
			{
				OnStopped();
			}
			catch(Exception e)
			{
				OnFailed(new FailedArgs(this, e));
			}
			finally
			{
				if(_resources != null)
				{
					_resources.Release();
				}
				_resources = null;
				OnStopped();
			}
		}
		
		//Handling established connection
		private async void Accepted(IAsyncResult ar)
		{
			var listener = (TcpListener)ar.AsyncState;
			NetworkStream stream = null;
			try
			{
				Socket accept = listener.EndAcceptSocket(ar);
				stream = new NetworkStream(accept);
				//Receive information about request
				var idBytes = await ReadInt(stream);
				// The first four bytes must match RequestId. This keeps a connection meant for
				// another request from delivering its content here.
				uint receivedId = SerializationProvider.ReadUInt(ref idBytes);
				bool wrongId = receivedId != RequestId;
				if(wrongId)
				{
					string wrongIdLog = Name + ": Wrong request ID.";
					DebugLog(wrongIdLog);
					OnFailed(new FailedArgs(this, wrongIdLog));
					// SetHandle is called on every path out of Accepted, including the catch
					// block.
					SetHandle();
					return;
				}
                
				//Receive content length
				var file = await ReadFileContent(stream);
				//File content
				string fileReceivedLog = $"Successfully received all file content on {_resources.Port}.";
				DebugLog(fileReceivedLog);
				// Progress is raised as exactly 1 here, because ReadMessageStream only reports the
				// fraction read before its last chunk.
				OnContentProgress(TRANSFER_FINISHED);
				OnContentReceived(file.Array);
				SetHandle();
			}
			catch(Exception e)
			{
				OnFailed(new FailedArgs(this, e));
				SetHandle();
			}
			finally
			{
				if (stream != null) await stream.DisposeAsync();
				//We do not close the listener, because there is a super weird bug after receiving. If we close it, 
				//you can't listen for new connections through path anymore...
			}

		}

		async Task<ArraySegment<byte>> ReadFileContent(NetworkStream stream)
		{
			var fileLengthBytes = await ReadInt(stream);
			int fileLength = SerializationProvider.ReadInt(ref fileLengthBytes);
			// A negative length is rejected before any buffer is allocated. A length of zero
			// yields an empty array and no progress calls.
			if (fileLength < 0)
			{
				throw new InvalidDataException($"{Name}: Invalid file length {fileLength}.");
			}
			
			return await ReadMessageStream(fileLength, stream);
		}
		
		async Task<ArraySegment<byte>> ReadInt(NetworkStream stream)
		{
			int length = SerializationProvider.SizeofINT;
			ArraySegment<byte> messageBytes = new ArraySegment<byte>(new byte[length]);
			bool streamEmpty = !stream.CanRead || !stream.DataAvailable;
			if(streamEmpty)
			{
				// If no data has arrived yet, this waits 50 ms once, then reads anyway; ReadAsync
				// still waits for data.
				Thread.Sleep(50);
			}

			int readLength = length;
			int readBytesLength = await stream.ReadAsync(messageBytes.Array, 0, readLength);

			return messageBytes;
		}

		async Task<ArraySegment<byte>> ReadMessageStream(int messageLength, NetworkStream stream)
		{
			int readBytesLength = 0;
			int currentLength = 0;
			ArraySegment<byte> messageBytes = new ArraySegment<byte>(new byte[messageLength]); 
			while(readBytesLength < messageLength)
			{
				if(messageBytes.Array != null)
				{
					//Read remaining content, must always fit into int length. Since content is always <= int length. 
					int unreadByteLength = messageLength - readBytesLength;
					int currentIndex = readBytesLength;
					// Each read fills the buffer from the current offset up to the remaining
					// count, so chunks are appended in order.
					int addedContentLength = await stream.ReadAsync(messageBytes.Array, readBytesLength, unreadByteLength);
					if (addedContentLength == 0)
					{
						// A read of zero bytes means the host closed the connection, so the
						// partial file is discarded through the exception.
						throw new EndOfStreamException($"{Name}: Connection closed after {readBytesLength} of {messageLength} bytes.");
					}
					readBytesLength = currentIndex + addedContentLength;
				}
				if(currentLength != readBytesLength)
				{
					// Uses the count before this read. For 1000 bytes read as 400 then 600, it
					// reports 0 and then 0.4.
					float relativeProgress = (float)currentLength / messageLength;
					OnContentProgress(relativeProgress);
					currentLength = readBytesLength;
				}
			}

			return messageBytes;
		}

		
		void OnContentProgress(float progress)
		{
			ContentProgressed?.Invoke(progress, ContentRequest);
		}

		void OnContentReceived(byte[] contentBytes)
		{
			FileReceiverArgs args = new FileReceiverArgs(this);
			args.Content = contentBytes;
			ContentReceived?.Invoke(args);
		}
	}
}
