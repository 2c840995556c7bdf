/*
 * Runs the direct-TCP side of sharing imported model files between multi-user participants. Start
 * builds the file-transfer port range from settings, leaving out the broadcast and connection
 * ports. A requester gives each request a random id that no pending request uses, stores it in
 * IdToReceiveContentRequestMap and starts a ReliableFileReceiver. The holder handles the
 * GetSharedContentRequest command: it checks that it is the named holder, loads the file bytes and
 * starts a ReliableFileSender to the port the receiver announced. Receiver and sender callbacks
 * map request ids back to RemoteModelData and raise progress, data or failure notifications, and
 * failure events run on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.ListUtils;
using CalriNia.VeldeLin.Utilities.UIntUtils;
using CalriNia.Services.MultiUser;
using CalriNia.Services.MultiUser.Modules.Threading;
using CalriNia.Services.MultiUser.SubServices;





namespace CalriNia.Services.MultiUser.FileSharing
{
	public class LocalFileSharingSubService : BaseFileSharingSubService
	{
		public readonly string Name = "Local File Sharing sub-service";
		
		/// <summary>
		/// Stays null until Start runs CreateAutoIncrementPortRange, so the property below returns
		/// null before then.
		/// </summary>
		PortRangeHandler _fileTransferPortRangeHandler = null;
		public PortRangeHandler FileTransferPortRangeHandler => _fileTransferPortRangeHandler;

		public LocalFileSharingSubService(
			MultiUserService service)
			: base(service) { }

		//File sharing service is created after networking service
		//We need to define ports after networking.
		protected override void Start()
		{
			// Must run before the log line below, which reads Count and NextPort from the handler.
			CreateAutoIncrementPortRange();
			string startTcpLog =
				$"{Name}: Available ports {_fileTransferPortRangeHandler.Count}, next available port: {_fileTransferPortRangeHandler.NextPort}";
			Service.DebugLog(startTcpLog);
			base.Start();
		}

		void CreateAutoIncrementPortRange()
		{
			var networkSettings = SettingsProvider.GetMultiUserSettings();
			// The handler is told to skip these two ports inside the FileRangeMin–FileRangeMax
			// range.
			List<int> excludedPorts = new List<int>
			{
				networkSettings.BroadCastPort,
				networkSettings.ConnectionPort
			};
			_fileTransferPortRangeHandler = new PortRangeHandler
			{
				MinPort = networkSettings.FileRangeMin, 
				MaxPort = networkSettings.FileRangeMax,
				ExcludedPorts = excludedPorts
			};
			// Called only after the initializer has set the bounds and exclusions.
			_fileTransferPortRangeHandler.Start();
		}

		protected override RemoteModelData[] GetContentContainersToSend()
		{
			// Flattens every owner's list into one array. An empty map gives an empty array.
			return RemoteContentMap.Values.SelectMany(v => v).ToArray();
		}

		/// <summary>
		/// We need to make sure our command is listened by our owner prefix instance. 
		/// </summary>
		protected override void InitializeCustomMultiUserCommands()
		{
			// The same command value is sent by SendReceiveSharedContentRequest and handled here
			// by the holder.
			BaseInCommand requestSharedContentCommand = new BaseInCommand(Service)
			{
				CommandValue = (int)FileSharingCommands.GetSharedContentRequest,
				CommandAction = MultiUserCommand_RequestSharedContent
			};
			AddCommand(requestSharedContentCommand);
		}

		#region Request content
		// Call Request remote content
		public override void RequestRemoteContent(RemoteModelData remoteModelData)
		{
			// A small non-zero value shows that the request has begun before any bytes arrive.
			remoteModelData.SetProgress(0.01f);
			// The id is unique among pending receive requests, so the callbacks can look the
			// request up by it.
			uint newRequestId = CreateRequestId();

			LocalSharedContentRequest receivedRequest =
				new LocalSharedContentRequest(remoteModelData, newRequestId);
			ReliableFileReceiver fileReceiver = new ReliableFileReceiver(Service)
			{
				ContentRequest = receivedRequest,
				ContentProgressed = FileReceiver_ContentProgress,
				ContentReceived = FileReceiver_ReceivedContent
			};
			// Both events end in UpdateDataReceivingFailed, so a drop and an error are reported
			// the same way.
			fileReceiver.Failed += FileReceiver_Failed;
			fileReceiver.Disconnected += FileReceiver_Disconnected;
			
			receivedRequest.FileReceiver = fileReceiver;
			// The request is registered before the receiver starts, so callbacks that fire at once
			// can find it by id.
			IdToReceiveContentRequestMap[newRequestId] = receivedRequest;
			receivedRequest.RequestRemoteContent();
			// Read after starting, so the args hold the running thread that
			// LocalSharedContentArgs.Abort stops.
			receivedRequest.SharedContentArgs.RequestThread = fileReceiver.Thread;
		}

		uint CreateRequestId()
		{
			uint requestId = UIntExtensions.GetRandomUInt();
			// Draws again until the random value is not yet a key in the map.
			while (IdToReceiveContentRequestMap.ContainsKey(requestId))
			{
				requestId = UIntExtensions.GetRandomUInt();
			}

			return requestId;
		}
		
		/// <summary>
		/// Step 1 sharing.
		/// Server sends a request to all non-owner players to send a shared model here.
		/// </summary>		    
		private async void MultiUserCommand_RequestSharedContent(BinarySerializationProvider provider, BaseInCommand command)
		{
			// Reads the request from the command payload, and the ref argument advances the byte
			// segment.
			var localRequestSharedContent = provider.ReadSynchronizable<LocalSharedContentRequest>(ref command.Bytes);

			// Check if I was specified to send out the file content.
			int localHolderId = Service.LocalConnectionId;
			// Only the client named as holder in the request sends the file, and every other
			// client logs and ignores it.
			if (localHolderId != localRequestSharedContent.HolderId)
			{
				Service.DebugLogError("Wrong target for requesting shared file");
				return;
			}

			//Grab the model to send 
			int ownerId = localRequestSharedContent.OwnerId;
			// Finds the container whose UniqueIdentifier matches the request's owner id and import
			// id.
			RemoteModelData importedContainer = RemoteContentMap[ownerId]
				.FirstOrDefault(c => c.UniqueIdentifier(localRequestSharedContent.OwnerId, localRequestSharedContent.ImportId)
				);
			//Request failed, no matching imported model was found. Log and stop processing request.
			if (importedContainer == null)
			{
				Service.DebugLogWarning("No imported model found after requesting remote content.");
				return;
			}

			//Make sure we are holding the file before trying to send it.
			if (importedContainer.Holder != localHolderId)
			{
				Service.DebugLogError("We are not holding the file, so we can not share it.");
				return;
			}

			//Request failed, we could not find the file that was specified in the shared model. Log and stop processing request.
			var fileContent = await importedContainer.GetDataFromShareableFileAsync();
			if (fileContent == null)
			{
				Service.DebugLogWarning("Could not open file for transmission, file was empty!");
				return;
			}

			//Open thread for sending file.
			LocalSharedContentArgs localArguments = localRequestSharedContent.Arguments as LocalSharedContentArgs;
			// This is the port the receiver wrote in SendReceiveSharedContentRequest.
			int port = localArguments.ReceiverPort;
			ReliableFileSender fileSender = new ReliableFileSender(Service)
			{
				RequestId = localRequestSharedContent.RequestId,
				ReceiverConnectionId = command.SenderId,
				ReceiverPort = port,
				FileContent = fileContent
			};
			fileSender.Failed += ReliableFileSender_Failed;
			// If the start fails, the thread is cleared and the failure is reported the same way
			// as in ReliableFileSender_Failed.
			bool started = fileSender.Start();
			if (started)
			{
				localArguments.RequestThread = fileSender.Thread;
			}
			else
			{
				localArguments.RequestThread = null;
				Service.DebugLogWarning("Failed sending model file.");
				var failedSender = GetSharedContentByRequestId(fileSender.RequestId);
				OnSendingSharedContentFailed(failedSender);
			}

			Service.DebugLog("Started sending model file data...");
		}

		void ReliableFileSender_Failed(FailedArgs args)
		{
			var sender = (ReliableFileSender)args.Sender;
			// Unsubscribing right away means each sender reports its failure at most once.
			sender.Failed -= ReliableFileSender_Failed;
			var failedSender = GetSharedContentByRequestId(sender.RequestId);
			OnSendingSharedContentFailed(failedSender);
		}
		void FileReceiver_ContentProgress(float progress, LocalSharedContentRequest request)
		{
			uint requestId = request.RequestId;
			var sharedModel = GetSharedContentByRequestId(requestId);
			// Every progress callback marks the container Pending until the content has fully
			// arrived.
			sharedModel.SharingState = SharedContentState.Pending;
			OnReceivedSharedContentProgress(sharedModel, progress);
		}
		void FileReceiver_ReceivedContent(FileReceiverArgs args)
		{
			var request = args.Request;
			uint requestId = request.RequestId;
			var modelSharedContentArgs = GetSharedContentByRequestId(requestId);
			// The Received state is what ShareReceivedModelWithClients filters on later.
			modelSharedContentArgs.SharingState = SharedContentState.Received;
			byte[] byteData = args.Content;
			OnReceivedSharedContentData(modelSharedContentArgs, byteData);
		}

		void FileReceiver_Failed(FailedArgs args)
		{
			var failedThread = (ReliableFileReceiver)args.Sender;
			uint failedId = failedThread.RequestId;
			// Unsubscribes before reporting, so a repeated Failed event from this receiver is not
			// handled again.
			failedThread.Failed -= FileReceiver_Failed;
			UpdateDataReceivingFailed(failedId);
		}

		void FileReceiver_Disconnected(FailedArgs args)
		{
			var disconnected = (ReliableFileReceiver)args.Sender;
			uint disconnectedId = disconnected.RequestId;
			disconnected.Disconnected -= FileReceiver_Disconnected;
			UpdateDataReceivingFailed(disconnectedId);
		}

		void UpdateDataReceivingFailed(uint secretId)
		{
			// Maps the id back to its container and raises FailedReceivingSharedContent on the
			// main thread.
			var removedId = GetSharedContentByRequestId(secretId);
			OnReceivingSharedContentFailed(removedId);
		}

		#endregion

		#region Send/receive content data
		/// <summary>
		/// Step 1.5, Receiver sending File-Receiving details
		/// </summary>
		public void SendReceiveSharedContentRequest(SharedContentRequest receiveSharedContentRequest, int port)
		{
			var commandArguments = receiveSharedContentRequest.Arguments as LocalSharedContentArgs;
			// Sets the port before the request is serialized, so the holder reads it as
			// ReceiverPort.
			commandArguments.SetReceiverPort(port);
			FileSharingCommands requestSharedContent = FileSharingCommands.GetSharedContentRequest;
			var request = new ReliableOutCommand(this);
			request.CommandIndex = Convert.ToInt32(requestSharedContent);
			request.CommandArgs = receiveSharedContentRequest;
			// Goes only to the current holder, which is the one client able to send the file.
			request.ReceiverIds = new[] {receiveSharedContentRequest.HolderId};
			request.Send();
		}
		#endregion
	
		protected override void RemoveReceivedRemoteContentFromNetwork(RemoteModelData remoteModelData)
		{
			//All clients message the server to destroy all content received from other clients, including processed clients. 
			//Only call destroy on the server instance.
			if (Service.ConnectionState != ConnectionState.ConnectedAsHost)
			{
				return;
			}
			DestroySharedContentInNetwork(remoteModelData);
			remoteModelData.SetHolder(remoteModelData.Owner);
		}

		#region Sharing all imported remote content
		public void ShareReceivedModelWithClients(RemoteModelData importFinishedContainer)
		{
			// The local client becomes holder first. Then every container of the same owner in the
			// Received state, including this one if it was received, is sent on to clients.
			importFinishedContainer.SetHolder(Service.LocalConnectionId);
			int ownerId = importFinishedContainer.Owner;
			RemoteModelData[] receivedModelsFromOthers = RemoteContentMap[ownerId]
				.Where(container => container.SharingState == SharedContentState.Received).ToArray();
			SendSharedContentResponse(receivedModelsFromOthers, ownerId);
		}
		#endregion

		#region Events
		void OnReceivedSharedContentData(RemoteModelData sharedContentContainer, byte[] data)
		{
			// Data and progress go straight to Service on the calling thread, while the two
			// failure events below go through DoOnMainThread.
			Service.OnReceivedSharedLocalContent(sharedContentContainer, data);
		}
		
		void OnReceivedSharedContentProgress(RemoteModelData sharedContentContainer, float progress)
		{
			Service.OnReceivedSharedContentProgress(sharedContentContainer, progress);
		}

		void OnReceivingSharedContentFailed(RemoteModelData sharedContentContainer)
		{
			DoOnMainThread(() => { FailedReceivingSharedContent?.Invoke(sharedContentContainer); });
		}

		void OnSendingSharedContentFailed(RemoteModelData sharedContentContainer)
		{
			DoOnMainThread(() => { SendingSharedContentFailed?.Invoke(sharedContentContainer); });
		}
		
		public event Action<RemoteModelData> FailedReceivingSharedContent;
		public event Action<RemoteModelData> SendingSharedContentFailed;
		#endregion
	}
}
