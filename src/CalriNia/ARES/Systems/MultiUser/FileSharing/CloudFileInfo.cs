/*
 * Records one upload in progress: the cloud root directory, the file's path relative to it, the
 * local scene file and the ticket that requested it.
 */
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.GeneralCloudService;

namespace CalriNia.ARES.Systems.MultiUser.FileSharing
{
    public class CloudFileInfo
    {
        public ICalriNiaCloudDirectory RootDirectory;
        public string          CloudFilePath;
        public SceneFileInfo   File;
        public CloudSharingTicket UploadTicket;
        public string Path => CloudFilePath;
    }
}
