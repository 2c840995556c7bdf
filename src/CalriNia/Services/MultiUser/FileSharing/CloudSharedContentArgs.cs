using System;

namespace CalriNia.Services.MultiUser.FileSharing
{
    using CalriNia.VeldeLin.Definitions.Serialization;

    /// <summary>
    /// Serialized as part of a <see cref="BaseContentRequest"/> (specifically: <see cref="CloudSharedContentRequest"/>).
    /// Sent by host across network to individual clients in step 2 of content sharing.
    /// <para>
    /// Used in both:
    /// <br/>
    ///      -<see cref="CloudSharedContentService"/>
    /// <br/>
    ///      -<see cref="CloudFileDownloadService"/>
    /// </para>
    /// This is in client context the same as <see cref="SendingCloudFile.DownloadUrl"/>.
    /// </summary>
    public class CloudSharedContentArgs : BaseSharedContentArgs
    {
        #region Provides URL

        /// <summary>
        /// Provides a URL for the target client to download the content from cloud.
        /// </summary>
        public string TargetUrlForDownload => _targetURLForDownload;

        /// <summary>
        /// Starts empty, so a request sent before SetGlobalDownloadURL serializes an empty string.
        /// </summary>
        private string _targetURLForDownload = "";

        #endregion

        #region Constructor

        /// <summary>
        /// Parameterless constructor used by <see cref="SerializationInfo"/>s makeshift-parameterlessness.
        /// </summary>
        public CloudSharedContentArgs()
        {
        }

        #endregion

        #region Synchronizable

        /// <summary>
        /// Serializes URL for target client for initially passing it to MultiUserService DataReceiver subservice.
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <returns></returns>
        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // Exactly one string is written, and FromBytes reads exactly one string back.
            return serializationProvider.ToBytes(_targetURLForDownload);
        }

        /// <summary>
        /// Deserializes URL from host to be appended in to content request object.
        /// </summary>
        /// <param name="serializationProvider"></param>
        /// <param name="bytes"></param>
        public override void FromBytes(BinarySerializationProvider serializationProvider,
            ref ArraySegment<byte> bytes)
        {
            _targetURLForDownload = serializationProvider.ReadString(ref bytes);
        }

        #endregion

        /// <summary>
        /// Cloud downloads hold nothing here that needs to be stopped.
        /// </summary>
        public override void Abort()
        {
        }

        /// <summary>
        /// Must be called before the request is serialized, or the client receives the empty
        /// default.
        /// </summary>
        public void SetGlobalDownloadURL(string url)
        {
            _targetURLForDownload = url;
        }
    }
}
