/*
 * Accepts incoming TCP connections on the local server port and gives each one its own
 * ConnectionRequestReceiver. Start creates a listener bound to all interfaces and registers it,
 * then awaits AcceptTcpClientAsync in a loop until Stop sets the exit flag. Each accepted client
 * gets keep-alive probes and a receiver that reads its join request. If the listener cannot be
 * created, or accepting fails with an unexpected exception, the LocalServer is marked with a fatal
 * server error. Stop resets every receiver and stops the listener, which makes a pending accept
 * end with an exception.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Cysharp.Threading.Tasks;
using CalriNia.Services.MultiUser.Modules;
using CalriNia.Services.MultiUser.Modules.Threading;
using UnityEngine;

namespace CalriNia.Services.MultiUser.SubServices.SessionHandler
{
    public class ConnectionRequestListener
    {
        private TcpListener _tcpListener;
        private LocalServer _localServer;
        private readonly MultiUserService _service;
        /// <summary>
        /// Set only by Stop. It is checked before each accept, so the loop notices it only after a
        /// client arrives or the accept throws.
        /// </summary>
        private bool _isExited;

        public string Name => "Connection Request Listener";
        private int _localServerPort => _localServer.LocalServerPort;
        public ManagedNetworkingResources NetworkingResources => _service.ManagedNetworkingResources;
        /// <summary>
        /// Every receiver created is kept here so that Stop can reset all of them.
        /// </summary>
        private readonly System.Collections.Generic.List<ConnectionRequestReceiver> _receivers = new System.Collections.Generic.List<ConnectionRequestReceiver>();
        public ConnectionRequestListener(MultiUserService service, LocalServer localServer)
        {
            _service = service;
            _localServer = localServer;
        }

        public async UniTask Start()
        {
            try
            {
                // The cause has already been logged in CreateTcpListener. Here the server is
                // marked fatally failed and Start returns without listening.
                if (!CreateTcpListener())
                {
                    var errorMsg = $"{Name} failed to create tcp listener on port {_localServerPort}";
                    OnFailed(errorMsg);
                    return;
                }

                _tcpListener.Start();
                var msg = $"started listening for client requests.";
                DebugLog(msg);

                while (!_isExited)
                {
                    if (_tcpListener == null)
                    {
                        DebugLog("Listener was null. Could not listen.");
                        break;
                    }

                    // Awaits without blocking the caller; each accepted client is handed off at
                    // once and the loop waits again.
                    var newTcpClient = await _tcpListener.AcceptTcpClientAsync();
                    HandleNewConnection(newTcpClient);
                }
            }
            catch (ThreadAbortException)
            {
                // ObjectDisposedException, the next catch, is swallowed without OnFailed, so it
                // does not mark the server as failed.
                _tcpListener?.Stop();
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException ex)
            {
                _service.DebugLogWarning($"{Name}: Socket exception. Error code:{ex.ErrorCode}.");
                OnFailed($"{ex}");
            }
            catch (Exception ex)
            {
                OnFailed($"{ex}");
            }
            finally
            {
                // Runs on every exit path, so the listener is stopped whichever way Start ends.
                _tcpListener?.Stop();
            }
        }

        private void HandleNewConnection(TcpClient newTcpClient)
        {
            try
            {
                // A keep-alive failure is only logged; the connection is still passed to a
                // receiver.
                AddKeepAlive(newTcpClient);
            }
            catch (Exception ex)
            {
                DebugLog($"Could not set keep-alive on accepted client. {ex.Message}");
            }

            var connectionRequestReceiver = new ConnectionRequestReceiver(_service, _localServer) { TcpClient = newTcpClient };
            _receivers.Add(connectionRequestReceiver);
            connectionRequestReceiver.Start();
        }

        private void AddKeepAlive(TcpClient client)
        {
            var socket = client.Client;
            // On other platforms keep-alive is set through socket options in seconds: first probe
            // after 5 s of idle, then one every 5 s.
            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                // SIO_KEEPALIVE_VALS is a Windows control code: elsewhere the same values are socket options (seconds).
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveTime, 5);
                socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.TcpKeepAliveInterval, 5);
                return;
            }

            var intsize = Marshal.SizeOf<uint>(0);
            // Three uint-sized slots hold, in order, the on flag, the idle time and the probe
            // interval. The 5000 values are milliseconds, the same five seconds as the other
            // branch.
            var keepAlive = new byte[intsize * 3];
            //Turn keepalive on
            Buffer.BlockCopy(BitConverter.GetBytes((uint)1), 0, keepAlive, 0, intsize);
            //Set KeepAliveTime (how long with no activity until the first keep-alive packet is sent)
            Buffer.BlockCopy(BitConverter.GetBytes(5000), 0, keepAlive, intsize, intsize);
            //Set KeepAliveInterval (the interval between subsequent keep-alive packets)
            Buffer.BlockCopy(BitConverter.GetBytes(5000), 0, keepAlive, intsize * 2, intsize);

            const IOControlCode SIO_KEEPALIVE_VALS = (IOControlCode)0x98000004;
            socket.IOControl(SIO_KEEPALIVE_VALS, keepAlive, null);
        }

        private bool CreateTcpListener()
        {
            // IPAddress.Any binds the listener on every local interface at the server port.
            var endPoint = new IPEndPoint(IPAddress.Any, _localServerPort);
            try
            {
                _tcpListener = new TcpListener(endPoint);
                NetworkingResources.AddTcpListener(_tcpListener);
                var msg = $"Created new tcp listener for endpoint {endPoint}";
                DebugLog(msg);

                return true;
            }
            catch (ThreadAbortException)
            {
                var message = "Tcp listener aborted.";
                _service.DebugLog(message);
                return false;
            }
            catch (Exception e)
            {
                _service.DebugLogException(e);
                return false;
            }
        }

        private void OnFailed(string errorMsg)
        {
            // Marks the LocalServer as failed first, then logs the message as a warning.
            _localServer.UpdateFatalServerError();
            _service.DebugLogWarning(errorMsg);
        }

        public void Stop()
        {
            // Guarded, so a second Stop does nothing.
            if (_isExited) { return; }
            _isExited = true;
            Reset();
        }

        private void Reset()
        {
            // Each receiver is reset inside its own try, so one failure neither skips the others
            // nor keeps the listener from stopping.
            for (int i = 0; i < _receivers.Count; i++)
            {
                var receiver = _receivers[i];
                if (receiver != null)
                {
                    try
                    {
                        receiver.Reset();
                    }
                    catch (Exception ex)
                    {
                        var msg = $"Failed to stop request receiver. {ex}";
                        DebugLog(msg);
                    }
                }
            }

            try
            {
                _tcpListener?.Stop();
            }
            catch (Exception ex)
            {
                _service.DebugLogException(ex);
            }
        }

        private void DebugLog(string msg)
        {
            _service?.DebugLog($"{Name}: {msg}.");
        }
    }
}
