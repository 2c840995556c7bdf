/*
 * Async file IO parameters that also carry the RemoteModelData the operation concerns, fixed at
 * construction.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.Services.MultiUser.FileSharing;

namespace CalriNia.ARES.Systems.MultiUser.FileSharing
{
    public class FileSharingIOParameters : FileIOAsyncParameters
    {
        public readonly RemoteModelData RemoteModelData;

        public FileSharingIOParameters(RemoteModelData remoteModelData)
        {
            RemoteModelData = remoteModelData;
        }
    }
}
