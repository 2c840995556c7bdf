using System;
using System.Collections.Generic;
using System.Net;
using Google.Protobuf;

namespace _Absorber.Core.Managers.ServerConnection
{
    /// <summary>
    /// A link to the devices and the simulator: messages come in on the subscription port and are
    /// handed to the message callback; requests go out on the request port and their answers come
    /// back through the response callback. Init before Start.
    /// </summary>
    public interface IServerConnection : IDisposable
    {
        bool Disposed { get; }

        void Init(string host, string subPort, string reqPort, string[] topics,
            Action<AbsorberMessage> messageInCallback, Action<AbsorberResponce> responceCallback);

        void Start();

        void Stop();

        void SendRequest(AbsorberRequest request);

        void SendMessage(AbsorberMessage message);

        /// <summary>
        /// One device message: who sent it ("collector:sensor" device id), its protobuf bytes and
        /// metadata such as "topic" (the message id) and "endpoint".
        /// </summary>
        public class AbsorberMessage
        {
            public byte collectorId;
            public string deviceId;
            public byte[] serializedMessage;
            public Dictionary<string, object> metadata = new();
        }

        /// <summary>
        /// One request to a device or the simulator, with metadata such as "route" and "deviceId".
        /// </summary>
        public class AbsorberRequest
        {
            public IMessage message;
            public IPEndPoint endpoint;
            public Dictionary<string, object> metadata = new();
        }

        /// <summary>
        /// The answer to a request, carrying the request's metadata.
        /// </summary>
        public class AbsorberResponce
        {
            public IMessage message;
            public Dictionary<string, object> metadata = new();
        }
    }
}
