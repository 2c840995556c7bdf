using System;
using System.IO;
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Services.MultiUser.FileSharing;

namespace CalriNia.ARES.Systems.Metadata.Multiuser
{
    /// <summary>
    /// A user's request for the metadata of a model that another user (the owner) shared. It names
    /// the shared file by its source path and owner; the owner fills in the name of the metadata
    /// set it found for it.
    /// </summary>
    [Serializable]
    public class MetadataRequest : IEquatable<MetadataRequest>
    {
        public string SourcePath = string.Empty;
        public string FileName = string.Empty;
        public string FileType = string.Empty;
        public int OwnerId = -1;
        public string MetadataName = string.Empty;

        public bool HasActualMetadataName => !string.IsNullOrEmpty(MetadataName);

        public MetadataRequest()
        {
        }

        public MetadataRequest(RemoteModelData remoteModelData)
        {
            SourcePath = remoteModelData.SourceFullDisplayPath ?? string.Empty;
            FileName = Path.GetFileNameWithoutExtension(SourcePath);
            FileType = Path.GetExtension(SourcePath).TrimStart('.');
            OwnerId = remoteModelData.Owner;
        }

        /// <summary>
        /// True when the metadata set belongs to the requested file: it has that name, or one of its
        /// instances was imported from the requested source path.
        /// </summary>
        public bool Equals(CalriNia.Services.MetadataProviderService.Metadata metadata)
        {
            if (metadata is null)
                return false;

            if (HasActualMetadataName && metadata.Name == MetadataName)
                return true;

            return metadata.Instances.Any(info => info.HasLocalData &&
                                                  string.Equals(info.FullDisplayPath, SourcePath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// True when the scene file is the requested file as shared by its owner.
        /// </summary>
        public bool Equals(SceneFileInfo sceneFileInfo)
        {
            RemoteModelData remote = sceneFileInfo?.RemoteModelData;
            return remote != null && remote.Owner == OwnerId &&
                   string.Equals(remote.SourceFullDisplayPath, SourcePath, StringComparison.OrdinalIgnoreCase);
        }

        public bool Equals(MetadataRequest other)
        {
            return other is not null && OwnerId == other.OwnerId &&
                   string.Equals(SourcePath, other.SourcePath, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => obj is MetadataRequest other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(OwnerId, SourcePath?.ToLowerInvariant());
    }
}
