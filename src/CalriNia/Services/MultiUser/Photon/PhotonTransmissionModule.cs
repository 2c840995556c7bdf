/*
 * Bundles the Photon side of multi-user transport. It starts a reliable sender, a buffered
 * unreliable sender and a receiver as separate runnables, and routes outgoing commands to the
 * matching sender. Incoming Photon events with code SYNC are turned into byte segments for the
 * receiver. Stopping unregisters from Photon first, then stops and drops the three runnables.
 */
using System;
using System.Collections.Concurrent;
using CalriNia.Services.MultiUser.Modules;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;

namespace CalriNia.Services.MultiUser.Photon
{
    public class PhotonTransmissionModule : MultiUserBaseModule, IOnEventCallback
    {
        public const byte SYNC = 42;
        /// <summary>
        /// UnreliableBufferedPhotonSender uses this as the capacity of each batched event. Commands
        /// that cannot fit are sent through the reliable sender instead.
        /// </summary>
        public const int MAX_UDP_PAYLOAD = 1000;

        protected override string Name => "Photon Transmission Module";

        private PhotonTransmissionReceiver _photonReceiver = null;


        private ReliablePhotonSender _reliablePhotonSender = null;

        private UnreliableBufferedPhotonSender _unreliablePhotonSender = null;

        public PhotonTransmissionModule(MultiUserService service) : base(service)
        {
        }

        protected override void StartModule()
        {
            PhotonNetwork.AddCallbackTarget(this);

            _reliablePhotonSender = new ReliablePhotonSender(Service);

            // The unreliable sender needs this back-reference to pass oversized commands to
            // AddReliableMessage.
            _unreliablePhotonSender = new UnreliableBufferedPhotonSender(Service)
            {
                TransmissionModule = this
            };

            _photonReceiver = new PhotonTransmissionReceiver(Service);

            _reliablePhotonSender.Start();
            _unreliablePhotonSender.Start();
            _photonReceiver.Start();

            OnStarted();
        }

        protected override void StopModule()
        {
            PhotonNetwork.RemoveCallbackTarget(this);

            _photonReceiver.Stop();
            _photonReceiver = null;

            _unreliablePhotonSender.Stop();
            _unreliablePhotonSender = null;

            _reliablePhotonSender.Stop();
            _reliablePhotonSender = null;
            OnStopped();
        }

        public void SendReliable(ReliableOutCommand command)
        {
            _reliablePhotonSender.SendReliable(command);
        }

        public void SendUnreliableCommand(BaseOutCommand command)
        {
            _unreliablePhotonSender.Send(command);
        }

        public void SendRemainingUnreliableBuffers()
        {
            _unreliablePhotonSender.SendRemainingMessages();
        }

        /// <summary>
        /// Enqueues on the same reliable sender as SendReliable.
        /// </summary>
        public void AddReliableMessage(ReliableOutCommand command)
        {
            _reliablePhotonSender.SendReliable(command);
        }

        public void OnEvent(EventData photonEvent)
        {
            if (photonEvent.Code != SYNC)
            {
                return;
            }

            // The cast to byte[] throws InvalidCastException for any other payload under the SYNC
            // code. The null-conditional call drops events that arrive while no receiver exists,
            // such as after StopModule.
            var eventData = (byte[])photonEvent.CustomData;
            var unpackedBytes = new ArraySegment<byte>(eventData);
            _photonReceiver?.AddReceivedData(unpackedBytes);
        }
    }
}
