/*
 * A file with a local target directory, a preferred backend and a PreSignedUrl method; on cloud
 * directories the same value is a property.
 */
using CalriNia.VeldeLin.Definitions.FileIOService;


namespace CalriNia.VeldeLin.Definitions.GeneralCloudService
{
    public interface ICalriNiaCloudFile : ICalriNiaFile
    {
        ICalriNiaDirectory LocalTargetDirectory { get; }
        PreferredCloudBackend PreferredCloudStorageBackend { get; }
        string PreSignedUrl();
    }
}
