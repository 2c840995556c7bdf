using System.Runtime.Serialization;

namespace CalriNia.Services.MultiUser.FileSharing
{
    using CalriNia.VeldeLin.Definitions.Serialization;

    /// <summary>
    /// <see cref="SharedContentRequest"/> variant for cloud content sharing.
    /// 
    /// Can be serialized via <see cref="ISynchronizable"/> for sending via network.
    /// </summary>
    public class CloudSharedContentRequest : SharedContentRequest
    {
        #region Constructor

        /// <summary>
        /// Parameterless constructor used by <see cref="SerializationInfo"/>s makeshift-parameterlessness.
        /// </summary>
        public CloudSharedContentRequest()
        {
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Copies owner, holder and import id from the model. The arguments start without a URL.
        /// </summary>
        public CloudSharedContentRequest(
            RemoteModelData container,
            uint secretRequestId) : base(
            container.Owner,
            container.Holder,
            container.ImportId,
            secretRequestId,
            new CloudSharedContentArgs())
        {
        }

        #region Synchronizable

        public override void FromBytes(
            BinarySerializationProvider serializationProvider,
            ref System.ArraySegment<byte> bytes)
        {
            // The base fields are read first, then the cloud arguments. This order must match how
            // the request is written, and it gives the receiver TargetUrlForDownload.
            base.FromBytes(serializationProvider, ref bytes);
            Arguments = serializationProvider.ReadSynchronizable<CloudSharedContentArgs>(ref bytes);
        }

        #endregion

        #endregion
    }
}
