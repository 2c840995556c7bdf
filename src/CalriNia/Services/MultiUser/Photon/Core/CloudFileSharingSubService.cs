/*
 * Gets a cloud download link for content that another user holds, in two steps. The requester
 * stores a CloudSharedContentRequest under a random request id and sends it reliably as command 3
 * to the owner. The holder finds the matching local content, writes the file's pre-signed URL into
 * the request's arguments and sends the same object back as command 4. The requester then uses the
 * request id to find its RemoteModelData again and hands both to the service.
 */
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.UIntUtils;
using CalriNia.Services.MultiUser.FileSharing;
using CalriNia.Services.MultiUser.SubServices;
using System.Linq;

namespace CalriNia.Services.MultiUser.Photon.Core
{
    public class CloudFileSharingSubService : BaseFileSharingSubService
    {
        public CloudFileSharingSubService(MultiUserService service) : base(service)
        {
        }

        /// <summary>
        /// Command value 3 binds the holder-side request handler and 4 binds the requester-side
        /// response handler. These must match the CommandIndex values used when sending below.
        /// </summary>
        protected override void InitializeCustomMultiUserCommands()
        {
            //receivers
            var cloudSharedContentRequest = new BaseInCommand(Service)
            {
                CommandValue = 3,
                CommandAction = MultiUserCommand_ReceivedGetShareContentRequest
            };
            AddCommand(cloudSharedContentRequest);

            var cloudShareContentResponse = new BaseInCommand(Service)
            {
                CommandValue = 4,
                CommandAction = Command_ReceivedSharedContentResponse
            };
            AddCommand(cloudShareContentResponse);
        }

        public override void RequestRemoteContent(RemoteModelData remoteModelData)
        {
            CalnoDex.DebugLog("Requesting remote content", this);
            remoteModelData.SetProgress(0.5f);
            // The random id keys the pending request so the response handler can find the
            // RemoteModelData again. If the same id were drawn twice, the map assignment replaces
            // the earlier entry.
            var requestId = UIntExtensions.GetRandomUInt();
            var sharedContentRequest = new CloudSharedContentRequest(remoteModelData, requestId);
            IdToReceiveContentRequestMap[requestId] = sharedContentRequest;

            var cloudRequestCommand = new ReliableOutCommand(this)
            {
                CommandIndex = 3,
                CommandArgs = sharedContentRequest,
                ReceiverIds = new int[] { remoteModelData.Owner }
            };

            CalnoDex.DebugLog(
                $"{Role} sending GetShareContentRequest. Waiting for pre-signed url...", this);
            cloudRequestCommand.Send();
        }


        protected override RemoteModelData[] GetContentContainersToSend()
        {
            // ToArray copies the entries kept under the local connection id, so later changes to
            // that collection do not alter the returned array.
            return RemoteContentMap[Service.LocalConnectionId].ToArray();
        }

        private void Command_ReceivedSharedContentResponse(BinarySerializationProvider provider, BaseInCommand command)
        {
            CalnoDex.DebugLog($"{Role} received shared content response for cloud.", this);

            var cloudShareContentResponse = provider.ReadSynchronizable<CloudSharedContentRequest>(ref command.Bytes);
            // A reply is accepted only when its HolderId is the connection that actually sent it.
            // Any other reply is logged and ignored.
            if (cloudShareContentResponse.HolderId != command.SenderId)
            {
                Service.DebugLogError("Sender does not hold the file, we requested!");
                return;
            }

            // The RequestId stored by RequestRemoteContent links the reply back to the
            // RemoteModelData that started the exchange.
            var remoteModelData = GetSharedContentByRequestId(cloudShareContentResponse.RequestId);
            Service.OnReceivedSharedContentFromCloud(remoteModelData, cloudShareContentResponse);
        }


        private void MultiUserCommand_ReceivedGetShareContentRequest(BinarySerializationProvider provider,
            BaseInCommand command)
        {
            CalnoDex.DebugLog($"{Role} received share content request.", this);
            var sharedContentRequest = provider.ReadSynchronizable<CloudSharedContentRequest>(ref command.Bytes);
            var localId = Service.LocalConnectionId;

            // Only the client named as HolderId answers. Any other client logs an error and drops
            // the request without replying.
            if (localId != sharedContentRequest.HolderId)
            {
                CalnoDex.DebugLogError($"Wrong target for requesting remote file!", this);
                return;
            }

            // Content is matched by owner id and import id through UniqueIdentifier.
            // FirstOrDefault yields null when nothing matches, which ends handling with a warning
            // and no reply.
            var remoteContent =
                RemoteContentMap[localId].FirstOrDefault(c =>
                    c.UniqueIdentifier(sharedContentRequest.OwnerId, sharedContentRequest.ImportId));
            if (remoteContent == null)
            {
                CalnoDex.DebugLogWarning($"No imported model found for requested remote file", this);
                return;
            }


            // Both casts throw InvalidCastException if the arguments are not
            // CloudSharedContentArgs or the file does not implement ICalriNiaCloudFile. The URL is
            // written into the received request object, which is then returned as the response.
            var args = (CloudSharedContentArgs)sharedContentRequest.Arguments;
            var downloadUrl = ((ICalriNiaCloudFile)remoteContent.File).PreSignedUrl();
            args.SetGlobalDownloadURL(downloadUrl);

            var cloudResponseCommand = new ReliableOutCommand(this)
            {
                CommandIndex = 4,
                CommandArgs = sharedContentRequest,
                ReceiverIds = new int[] { command.SenderId }
            };

            CalnoDex.DebugLog( $"{Role} sending share content response...", this);
            cloudResponseCommand.Send();
        }
    }
}
