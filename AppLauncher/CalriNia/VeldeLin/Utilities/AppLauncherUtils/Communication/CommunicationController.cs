/*
 * Makes the first running copy of this executable the main launcher and lets any later copy pass
 * its command-line arguments to it over a local IPC remoting channel. IamFirst takes a named mutex
 * that only one process can own. The owner stores the receive delegate and publishes this type as
 * a singleton remoting service. A later copy fails to get the mutex and calls SendToMainLauncher
 * instead. That call gets a proxy to the service and invokes OnMessageReceived on it, which runs
 * in the first process and calls the stored delegate. Cleanup closes the mutex and stops the
 * server channel.
 */
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;

namespace CalriNia.VeldeLin.Utilities.AppLauncherUtils.Communication
{
    [Serializable()]
    public class CommunicationController : MarshalByRefObject //serializable // enables creation of remote instances
    {

        const string _IPC_SERVER_CHANNEL_NAME = "CommandArgsChannel";
        const string _IPC_CLIENT_CHANNEL_NAME = "ClientChannel";
        public delegate void ReceiveDelegate(string[] args);
        /// <summary>
        /// Static because the singleton that remoting creates to serve incoming calls is a
        /// different instance from the one IamFirst was called on; both instances see the same
        /// delegate.
        /// </summary>
        private static ReceiveDelegate _msgReceived;

        private readonly string _ipcServiceUrl;
        private readonly Type _wellKnownServiceType;
        private readonly string _serviceObjectUri;
        private IpcChannel _ipcChannel;

        private Mutex _mutex;

        public static ReceiveDelegate Receiver
        {
            get => _msgReceived;
            set => _msgReceived = value;
        }

        public CommunicationController()
        {
            _wellKnownServiceType = GetType();
            _serviceObjectUri = _wellKnownServiceType.FullName;

            // The URL is the server channel name plus the type's full name. It must match the
            // object URI that CreateInstanceChannel registers, or clients cannot reach the
            // service.
            _ipcServiceUrl = "ipc://"+_IPC_SERVER_CHANNEL_NAME+"/" + _serviceObjectUri;
        }

        //launcher receive delegate is being called so the launcher can act on the command line arguments, if it is the first launcher instance
        public bool IamFirst(ReceiveDelegate launcherReceiveDelegate)
        {
            // A later instance returns here without adding a receiver or opening a channel, so it
            // can only act as a client.
            if (!IsFirstInstance())
            {
                return false;
            }

            // Added with +=, so calling IamFirst again on the first instance adds another handler
            // and each message reaches both.
            Receiver += launcherReceiveDelegate;


            // The receiver is set before the channel opens, so no incoming call can find it empty.
            CreateInstanceChannel();

            return true;
        }

        public void SendToMainLauncher(string[] msg)
        {

            //register channel for client
            ChannelServices.RegisterChannel(new IpcChannel(_IPC_CLIENT_CHANNEL_NAME), false);


            CommunicationController mainLauncherController = null;

            try
            {

                //get instance of communication controller
                mainLauncherController = (CommunicationController)Activator.GetObject(typeof(CommunicationController), _ipcServiceUrl);
            }
            catch (Exception ext)
            {
                Console.WriteLine("Exception: " + ext.Message);
                // The exception is rethrown, so the caller sees the failure after it is logged.
                throw;
            }

            // Activator.GetObject only builds a proxy and does not contact the server, so an
            // unreachable main launcher fails on this call, outside the try.
            mainLauncherController?.OnMessageReceived(msg);
        }

        private bool IsFirstInstance()
        {
            string mutexID = GetUniqueIdentifier();
            _mutex = new Mutex(false, mutexID);

            // Waits 1 ms. If another process holds the mutex, the wait times out and this process
            // is not first. On success the mutex stays owned in _mutex until Cleanup.
            if (_mutex.WaitOne(1, true))
            {
                return true;
            }

            _mutex.Close();
            _mutex = null;

            return false;
        }

        private string GetUniqueIdentifier()
        {
            // Any process running an assembly with the same module file name uses the same mutex
            // name.
            return Assembly.GetExecutingAssembly().ManifestModule.Name;
        }

        private void CreateInstanceChannel()
        {
            _ipcChannel = new IpcChannel(_IPC_SERVER_CHANNEL_NAME);
            ChannelServices.RegisterChannel(_ipcChannel, false);

            WellKnownObjectMode mode = WellKnownObjectMode.Singleton;
            if (!string.IsNullOrEmpty(_serviceObjectUri))
            {
                // Singleton mode means one server object handles every client call.
                RemotingConfiguration.RegisterWellKnownServiceType(_wellKnownServiceType, _serviceObjectUri, mode);
            }
            else
            {
                Console.WriteLine("Failed to get service type. Could not register well known service !");
            }
        }

        public void Cleanup()
        {
            // The null checks make a second Cleanup call do nothing.
            _mutex?.Close();
            _mutex = null;

            _ipcChannel?.StopListening(null);
            _ipcChannel = null;
        }

        public void OnMessageReceived(string[] s)
        {
            // In the first instance this runs on a thread supplied by the remoting runtime, not on
            // the launcher's main thread.
            _msgReceived?.Invoke(s);
        }

    }
}
