/*
 * Unpacks one unreliable packet that carries several length-prefixed messages, and runs each
 * through its sub-service. Deserialize loops on TryGetNextMessage, which slices the next message
 * out of the shared command bytes and moves past it. The first byte of each slice picks the
 * sub-service, and a new BaseInCommand carrying the original sender id takes the rest to
 * ExecuteCommand. ExecuteCommand drops messages for unknown sub-services and for sub-services that
 * do not use the unreliable channel. In local mode it also drops messages from sender ids the
 * connection registry does not know.
 */
namespace CalriNia.Services.MultiUser
{
    #region

    using System;
    using CalriNia.VeldeLin.Definitions.Serialization;
    using CalriNia.VeldeLin.Utilities.ArraySegmentUtils;
    using Modules;
    using UnityEngine;

    #endregion

    public class SplitUnreliableWorkPackage
    {
        private readonly BaseInCommand _command;
        private readonly MultiUserService _service;

        /// <summary>
        /// ArraySegment is a struct, so this is only a read-only copy of the command's bytes;
        /// moving forward must go through _command.Bytes itself.
        /// </summary>
        private ArraySegment<byte>           _bytes   => _command.Bytes;
        private int                          _senderId => _command.SenderId;
        private NetworkConnectionRegistry    _networkRegistry    => _service.NetworkConnectionRegistry;
        private BinarySerializationProvider  _serializationProvider => _service.GetSerializationProvider();

        public SplitUnreliableWorkPackage(MultiUserService service, BaseInCommand command)
        {
            _service = service;
            _command = command;
        }

        private void ExecuteCommand(BaseInCommand command)
        {
            var subServices = _service.SubServiceRegistry;
            // With no registry the message is dropped without a log entry.
            if (subServices == null)
            {
                return;
            }
            
            if (!subServices.TryGetSubService(command.SubServiceIndex, out var subService))
            {
                string msg = $"Received invalid sub-service index {command.SubServiceIndex} !";
                _service.DebugLogError(msg);
                return;
            }

            command.SubService = subService;
            // Uninitialized mode matches no case, so the message is ignored.
            switch (_service.Mode)
            {
                case MultiUserMode.Local:
                {
                    if (!_networkRegistry.CheckIfPersistentIdExists(command.SenderId))
                    {
                        string msg = $"No connection found for {command.SenderId} -> Assuming malicious -> Ignored!";
                        _service.DebugLogError(msg);
                        return;
                    }

                    if (subService.UsesUnreliableChannel)
                    {
                        subService.ExecuteIncomingCommand(command);
                    }

                    break;
                }
                // Cloud mode skips the sender-id check that Local performs.
                case MultiUserMode.Cloud:
                {
                    if (subService.UsesUnreliableChannel)
                    {
                        subService.ExecuteIncomingCommand(command);
                    }

                    break;
                }
            }
        }

        public void Deserialize()
        {
            try
            {
                // An exception in any message ends the loop, so later messages in the same packet
                // do not run.
                while (TryGetNextMessage(out var data))
                {
                    byte subServiceIndex = _serializationProvider.ReadByte(ref data);
                    var serviceCommand = new BaseInCommand(_service)
                                         {
                                             SenderId        = _senderId,
                                             Bytes           = data,
                                             SubServiceIndex = subServiceIndex
                                         };
                    ExecuteCommand(serviceCommand);
                }
            }
            catch (Exception e)
            {
                string msg = "Splitting to messages or executing message failed!" +
                             $"\n\n{e.GetType()}: {e.Message}\n{e.StackTrace}";
                _service.DebugLogError(msg);
            }
        }

        /// <summary>
        /// Reads the length prefix from the shared command Bytes, then shifts past the message so
        /// the next call starts at the following prefix. A length of zero or less ends the loop. A
        /// length that runs past the remaining bytes also ends the loop.
        /// </summary>
        private bool TryGetNextMessage(out ArraySegment<byte> command)
        {
            command = default(ArraySegment<byte>);
            if (_command   == null
                || _bytes  == null
                || _bytes.Count == 0
                || _bytes.Array == null
                || _bytes.Offset >= _bytes.Array.Length)
            {
                return false;
            }

            try
            {
                // Passing the field by ref moves the shared segment past the prefix, so the bound
                // check below compares against the bytes left after it; with 6 bytes remaining, a
                // length of 6 passes and 7 fails.
                int getLength = _serializationProvider.ReadInt(ref _command.Bytes);

                if (getLength <= 0 || getLength > _bytes.Count)
                {
                    return false;
                }

                // The segment is a view over the same array, not a copy of the message bytes.
                command = new ArraySegment<byte>(_bytes.Array, _bytes.Offset, getLength);
                _command.Bytes.Shift(getLength);
                return true;
            }
            catch (Exception)
            {
                _service.DebugLogError("Splitting UDP message failed.");
                return false;
            }
        }
    }
}
