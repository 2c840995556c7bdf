/*
 * Outgoing network command addressed to a sub-service. Send skips empty receiver lists and stopped
 * sub-services. It then has Serialize pack the sub-service index, command index and serialized
 * arguments into Bytes, and passes the command itself to the session handler's unreliable send.
 * Serialization failures are logged through the service and are not thrown.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using System;
using System.Linq;
using UnityEngine;

namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// A command which can be send over the network
    /// </summary>
    public class BaseOutCommand
    {
        #region Members

        public BaseSubService SubService;
        private BinarySerializationProvider _serializer;

        public int CommandIndex;

        public ISynchronizable CommandArgs;

        public int[] ReceiverIds;

        public object EqualityKey;

        public ByteBuffer Bytes;

        #endregion //Members

        #region Properties

        /// <summary>
        /// Send in this class does not read this flag and always takes the unreliable path.
        /// </summary>
        public virtual bool IsReliable
        {
            get { return false; }
        }

        public MultiUserService Service
        {
            get { return SubService.Service; }
        }
        
        protected BinarySerializationProvider SerializationProvider
        {
            // Created on first access and reused for later serializations.
            get { return _serializer ?? (_serializer = Service.GetSerializationProvider()); }
        }

        public int SubServiceIndex
        {
            get { return SubService.Index; }
        }

        #endregion //Properties

        #region Constructor

        public BaseOutCommand(BaseSubService subService)
        {
            SubService = subService;
        }

        #endregion //Constructor

        #region Methods

        public virtual void Send()
        {
            if (ReceiverIds == null || ReceiverIds.Length == 0)
            {
                return;
            }

            if (!SubService.IsRunning)
            {
                return;
            }

            if (!Serialize())
            {
                string error = $"Conversion to UDP bytes failed for {this}";
                Service.DebugLogError(error);
                return;
            }
            
            Service.SessionHandler.SendUnreliableCommand(this);
        }
        
        public bool Serialize()
        {
            try
            {
                byte[] serializedArgs = SerializationProvider.ToBytes(CommandArgs);

                // Both casts keep only the low 8 bits in the default unchecked context, so an
                // index of 260 is written as 4.
                byte index = (byte) SubServiceIndex;
                byte cmd = (byte) CommandIndex;

                // The layout is [sub-service index][command index][argument bytes]; with 5
                // argument bytes the buffer holds 7 bytes and its offset is 7, so ToArray returns
                // all of them.
                Bytes = new ByteBuffer(new[] {new byte[] {index}, new byte[] {cmd}, serializedArgs});

                return true;
            }
            catch (Exception exception)
            {
                Service.DebugLogException(exception);
                return false;
            }
        }

        #endregion //Methods

        #region Debugging Helpers
        
        public override string ToString()
        {
            return ToStringForExceptions();
        }

        private string ToStringForExceptions()
        {
            return $"SubS:{SubService.GetType()}({SubServiceIndex}), Cmd: {CommandIndex}, " +
                $"Receivers: {string.Join(",", ReceiverIds)}, Args: {CommandArgs}";
        }

        #endregion //Debugging Helpers
    }
}
