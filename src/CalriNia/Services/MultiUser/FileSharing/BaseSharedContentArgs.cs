using System;

namespace CalriNia.Services.MultiUser.FileSharing
{
    using System.Runtime.Serialization;
    using CalriNia.VeldeLin.Definitions.Serialization;

    /// <summary>
    /// Serialized as part of a <see cref="BaseContentRequest"/>.
    /// <para>
    /// Common base class of:
    /// <list type="bullet">
    ///   <item>
    ///      <term><see cref="LocalSharedContentRequest"/></term>
    ///       <description>Class to assemble and send content via local network</description>
    ///   </item>
    ///   <item>
    ///     <term><see cref="CloudSharedContentArgs"/></term>
    ///     <description>Class to assemble and send content across cloud server.</description>
    ///   </item>
    ///  </list>
    /// </para>
    /// There exist two instances with the same secretRequestId:
    ///   <list type="number">
    ///     <item>
    ///        <description>
    ///         Located in Data Sender (Host and Client) subservice. Local instance received content preparation request.
    ///         </description>
    ///      </item>
    ///      <item>
    ///        <description>
    ///         Located in Data Receiver (Client) subservice. Created when processing content preparation request.
    ///         </description>
    ///      </item>
    ///  </list>
    ///  
    /// Instance in Data Sender is set as <see cref="DataSenderArgs"/> in <see cref="BaseContentRequest"/>.
    /// </summary>
    public class BaseSharedContentArgs : ISynchronizable
    {
        #region Constructor

        /// <summary>
        /// Parameterless constructor used by <see cref="SerializationInfo"/>s makeshift-parameterlessness.
        /// </summary>
        public BaseSharedContentArgs()
        {
        }

        #endregion


        #region Abort

        /// <summary>
        /// Stops content send (host) or content download (client).
        /// 
        /// Empty by default in this base class.
        /// </summary>
        public virtual void Abort()
        {
        }

        #endregion

        #region Synchronizable

        /// <summary>
        /// <see cref="CloudSharedContentArgs"/> base method to serialize its data in order to send to the network.
        /// 
        /// Empty in this base class.
        /// </summary>
        public virtual byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            // The base type writes no bytes. A subclass that adds data must override ToBytes and
            // FromBytes together.
            return Array.Empty<byte>();
        }


        /// <summary>
        /// Consumes no bytes, matching the empty output of ToBytes.
        /// </summary>
        public virtual void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
        }

        #endregion
    }
}
