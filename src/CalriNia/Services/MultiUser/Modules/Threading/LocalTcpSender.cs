/*
 * Sends queued reliable commands over each receiver's persistent TCP stream on a background loop.
 * Send enqueues a command and opens the handle inherited from ManagedResetRunnable. Run sleeps in
 * 200 ms steps while the handle is closed or the queue is empty. Otherwise it drains the queue and
 * writes each command to every receiver as a length-prefixed frame. Failures for one receiver are
 * logged and the next receiver is tried. Reset closes the handle again but leaves queued commands
 * in place; ResetBuffer is the call that drops them.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System;
using System.Threading;

namespace CalriNia.Services.MultiUser.Modules.Threading
{
    public class LocalTcpSender : ManagedResetRunnable
    {
        // fields
        public override string Name => "Local Tcp Sender";
        private readonly ConcurrentQueue<ReliableOutCommand> _commandBuffer = new();

        public LocalTcpSender(MultiUserService service) : base(service)
        {
        }

        public void ResetBuffer()
        {
            _commandBuffer.Clear();
        }

        public void Send(ReliableOutCommand command)
        {
            _commandBuffer.Enqueue(command);
            // Opening the handle lets Run leave its waiting state. It stays open until Reset, so
            // later sends are picked up by polling alone.
            SetHandle();
        }
        
        /// <summary>
        /// Runs as async void, so exceptions are handled inside the loop. Any exception other than
        /// a thread abort ends the loop and is reported through OnFailed.
        /// </summary>
        public override async void Run()
        {
            try
            {
                OnStarted();

                while (!IsExited)
                {
                    if (IsWaiting)
                    {
                        await Task.Delay(200);
                        continue;
                    }

                    // Tracks whether this pass drained anything. An empty pass waits 200 ms before
                    // polling again, and a busy pass loops straight back.
                    var isReceivedCommands = false;
                    while (HasNextCommandToSend())
                    {
                        isReceivedCommands = true;
                        var command = GetNextCommandToSend();
                        // TryDequeue can fail even after a non-zero Count if something else
                        // emptied the queue in between, so a null result is skipped.
                        if (command == null)
                        {
                            continue;
                        }

                        SendReliableCommand(command);
                    }

                    if (!isReceivedCommands)
                    {
                        await Task.Delay(200);
                    }
                }

                OnStopped();
            }
            catch (ThreadAbortException)
            {
                OnStopped();
            }
            catch (Exception e)
            {
                OnFailed(new FailedArgs(this, e));
            }
        }

        private bool HasNextCommandToSend()
        {
            return _commandBuffer.Count > 0;
        }

        private ReliableOutCommand GetNextCommandToSend()
        {
            if (_commandBuffer.TryDequeue(out var outCommand))
            {
                return outCommand;
            }

            return null;
        }

        private void SendReliableCommand(ReliableOutCommand command)
        {
            // Each receiver is sent to on its own. A missing connection, a disconnect or any other
            // exception is logged for that receiver only, and sending continues with the rest.
            foreach (var receiverId in command.ReceiverIds)
            {
                try
                {
                    if (!NetworkConnectionRegistry.TryGetPersistentConnectionById(receiverId, out var receiverConnection))
                    {
                        Service.DebugLogWarning($"Couldn't find connection for {receiverId} -> skipped");
                        LogSendingFailed(LocalSocketError.ConnectionIDUnknown, receiverId, command.Bytes);
                        continue;
                    }

                    SendCommandToClient(command, receiverConnection);
                }
                catch (DisconnectedException e)
                {
                    var errorMessage = Name + ": Disconnected. " + e.Message + "\n\n" + e.StackTrace;
                    Service.DebugLogWarning(errorMessage);
                    LogSendingFailed(LocalSocketError.ConnectionLost, receiverId, command.Bytes);
                }
                catch (ThreadAbortException)
                {
                    continue;
                }
                catch (Exception)
                {
                    LogSendingFailed(LocalSocketError.UnknownException, receiverId, command.Bytes);
                }
            }
        }

        private void SendCommandToClient(ReliableOutCommand command, NetworkConnection receiverConnection)
        {
            var tcpStream = receiverConnection.TcpStream;
            var bundleBuffer = command.Bytes;

            // init buffer
            var size = SerializationProvider.SizeofINT + bundleBuffer.Offset;
            var buffer = new ByteBuffer(size);

            // get bundle size as bytes and insert it into buffer
            var bundleSizeBytes = SerializationProvider.ToBytes(bundleBuffer.Offset);
            buffer.Insert(bundleSizeBytes);
            buffer.Insert(bundleBuffer);

            // write buffer to stream
            tcpStream.Write(buffer.Array, 0, buffer.Offset);
            // Flush follows the write, so the frame is pushed to the stream before the next
            // command or receiver is handled.
            tcpStream.Flush();
        }

        private void LogSendingFailed(LocalSocketError error, int receiverId, ByteBuffer data)
        {
            var errorLog = $"Failed to send data to receiver {receiverId}: {error}\n{data}";
            Service.DebugLogWarning(errorLog);
        }

        public override void Reset()
        {
            // Closes the handle first, so the Run loop goes back to waiting before the base reset
            // runs.
            ResetHandle();
            base.Reset();
        }
    }
}
