// Stand-in for Doozy UI Manager's Doozy.Runtime.Signals.SignalReceiver: a receiver with a callback, connected to one stream at a time.
using System;

namespace Doozy.Runtime.Signals
{
    public class SignalReceiver : ISignalReceiver
    {
        Action<Signal> onSignal;

        public SignalStream stream { get; private set; }

        public bool isConnected => stream != null;

        public SignalReceiver SetOnSignalCallback(Action<Signal> callback)
        {
            onSignal = callback;
            return this;
        }

        public SignalReceiver ConnectToStream(SignalStream signalStream)
        {
            Disconnect();
            stream = signalStream;
            stream?.ConnectReceiver(this);
            return this;
        }

        public SignalReceiver ConnectToStream(string streamCategory, string streamName)
            => ConnectToStream(SignalsService.GetStream(streamCategory, streamName));

        public SignalReceiver ConnectToStream(Enum streamId) => ConnectToStream(SignalsService.GetStream(streamId));

        public void Disconnect()
        {
            stream?.DisconnectReceiver(this);
            stream = null;
        }

        public void OnSignal(Signal signal) => onSignal?.Invoke(signal);
    }
}
