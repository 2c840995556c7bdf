/*
 * Holds one command to be decoded: its sender id, sub-service index, command byte, raw payload
 * segment and the handler to run. Decoding is handed to a SplitUnreliableWorkPackage built from
 * the service and this command. The serialization provider is fetched from the service on first
 * use and then cached.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser.SubServices;
using System;

namespace CalriNia.Services.MultiUser
{
    public class BaseInCommand
    {
        #region Members

        private BinarySerializationProvider _serializationProvider;

        public int SenderId;

        public int SubServiceIndex;

        public byte CommandValue;

        public Action<BinarySerializationProvider, BaseInCommand> CommandAction;

        public BaseSubService SubService;

        public ArraySegment<byte> Bytes;

        protected readonly MultiUserService Service;

        #endregion //Members

        #region Properties

        protected ModeBasedSubServices SubServices => Service.SubServiceRegistry;

        public BinarySerializationProvider SerializationProvider
        {
            // Created on first access and reused afterwards; a null Service throws here.
            get { return _serializationProvider ?? (_serializationProvider = Service.GetSerializationProvider()); }
        }

        #endregion //Properties

        #region Constructor

        public BaseInCommand(MultiUserService service)
        {
            Service = service;
        }
        #endregion //Constructor


        public void DecodeCommandBundle()
        {
            SplitUnreliableWorkPackage workPackage = new SplitUnreliableWorkPackage(Service, this);
            workPackage.Deserialize();
        }
        #region Methods
        #endregion //Methods
    }
}
