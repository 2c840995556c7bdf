using System.Net.Sockets;

namespace CalriNia.Services.MultiUser.FileSharing
{
    using System.IO;

    /// <summary>
    /// Holds client resources and sends arguments on successful content download.
    /// </summary>
    public class FileReceiverArgs
    {
        /// <summary>
        /// Back reference to sender.
        /// </summary>
        public ReliableFileReceiver Sender { get; }

        /// <summary>
        /// The downloaded file.
        /// </summary>
        public byte[] Content;

        /// <summary>
        /// The associated content request.
        /// </summary>
        public LocalSharedContentRequest Request => Sender.ContentRequest;

        public FileReceiverArgs(ReliableFileReceiver sender)
        {
            Sender = sender;
        }
    }

    /// <summary>
    /// Holds the listener, client and port of one file receiver. Release frees them once and then
    /// detaches from the receiver.
    /// </summary>
    public class FileReceiverResources
    {
        #region Members

        /// <summary>
        /// One sender can have only one receiver.
        /// </summary>
        /// <remarks>
        /// Used in client to download file from host.
        /// </remarks>
        public TcpClient TcpClient;

        /// <summary>
        /// A reference to the receiver.
        /// </summary>
        private ReliableFileReceiver _fileReceiver;

        /// <summary>
        /// Listener on the client for the host file download.
        /// </summary>
        /// <remarks>
        /// Used in client to download file from host.
        /// </remarks>
        public TcpListener FileContentListener;

        #endregion

        #region Settings

        /// <summary>
        /// int.MaxValue marks that no port is reserved, so Release returns a port only when one was
        /// actually assigned.
        /// </summary>
        public const int INVALID_PORT = int.MaxValue;

        /// <summary>
        /// Defines the port which is used for reading the incoming file content.
        /// </summary>
        public int Port = INVALID_PORT;

        public string Name = "File Receiver Resources";

        #endregion

        #region Properties

        /// <summary>
        /// These properties all go through _fileReceiver, which Release sets to null, so they throw
        /// NullReferenceException once released.
        /// </summary>
        public ManagedNetworkingResources NetworkingResources => _service.ManagedNetworkingResources;

        /// <summary>
        /// A reference to the port handler.
        /// </summary>
        private PortRangeHandler _portRangeHandler => _fileReceiver.FileSharingService.FileTransferPortRangeHandler;

        /// <summary>
        /// A reference to the service.
        /// </summary>
        private MultiUserService _service => _fileReceiver.Service;

        #endregion

        #region Constructor

        public FileReceiverResources(ReliableFileReceiver fileReceiver)
        {
            _fileReceiver = fileReceiver;
        }

        /// <summary>
        /// A fallback only. It does nothing when Release has already run.
        /// </summary>
        ~FileReceiverResources()
        {
            Release();
        }

        #endregion

        #region Tcp Listener

        /// <summary>
        /// Adds a listener to the tcp listener collection.
        /// </summary>
        /// <param name="newTcpListener"></param>
        public void AddTcpListener(TcpListener newTcpListener)
        {
            // Only one listener is held; a second call overwrites the field. It is also registered
            // with the shared networking resources, so Release can unregister the same instance.
            FileContentListener = newTcpListener;
            NetworkingResources.AddTcpListener(FileContentListener);
        }

        public void AddPort(int fileReceivePort)
        {
            // Stored so that Release can hand the port back to the port range handler.
            Port = fileReceivePort;
        }

        #endregion

        #region Release

        /// <summary>
        /// Releases all resources used for the file transfer.
        /// </summary>
        public void Release()
        {
            if (_isReleased)
            {
                return;
            }

            // Set first, so repeated calls and the finalizer return early.
            _isReleased = true;

            string message = $"{Name}: Releasing resources for file transfer...";
            _service.DebugLog(message);

            TcpClient = null;

            if (FileContentListener != null)
            {
                string tcpListenerMessage = $"{Name}: Stopping tcp listener.";
                _service.DebugLog(tcpListenerMessage);

                // The listener is unregistered from the shared resources before it is stopped.
                NetworkingResources.RemoveTcpListener(FileContentListener);
                FileContentListener?.Stop();
            }

            FileContentListener = null;

            if (Port != INVALID_PORT)
            {
                string portMessage = $"{Name}: Releasing port {Port}.";
                _service.DebugLog(portMessage);
                _portRangeHandler.ReleasePort(Port);
                // Reset so the port is never released twice.
                Port = INVALID_PORT;
            }

            // Cleared last, because _service and _portRangeHandler above depend on it.
            _fileReceiver = null;
        }

        #endregion
        private bool _isReleased = false;
    }
}
