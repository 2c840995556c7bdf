/*
 * Maps a protocol symbol identification code message to the NatoSymbology SymbolIdentificationCode
 * built from its SetA and SetB fields, which SidcMessageReceiver then writes into the owner's
 * identification property on the server.
 */
using System;
using System.Runtime.CompilerServices;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.Abstract;
using Absorber.Protocol;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SidcMessage
{
    [AbsLog]
    public partial class SidcMessageHandler : DeviceMessageHandler
    {
        /// <summary>
        /// The logger is created on first use and shared by all instances.
        /// </summary>
        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<SidcMessageHandler>);

        public override MessageId MessageType => MessageId.OsprotoSymbolIdentificationCode;

        protected override INetworkSerializable MessageProcessor(IMessage msg)
        {
            // Unlike the video handler, a wrong message type throws instead of returning null.
            if (msg is not global::Absorber.Protocol.SymbolIdentificationCode sidcMessage)
            {
                throw new InvalidCastException();
            }

            // SetA and SetB are passed in that order, so swapping the constructor arguments would
            // change the code stored on the owner.
            return new _Absorber.Core.Services.NatoSymbology.SymbolIdentificationCode(sidcMessage.SetA, sidcMessage.SetB);
        }
    }
}
