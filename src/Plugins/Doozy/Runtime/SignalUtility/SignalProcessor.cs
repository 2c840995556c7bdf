using System;
using Doozy.Runtime.Signals;

namespace Plugins.Doozy.Runtime.SignalUtility
{
    /// <summary>
    /// Listens to the Doozy signal stream named by a StreamId member and raises PingReceived for
    /// every signal sent on it.
    /// </summary>
    public class SignalProcessor<TStream> where TStream : Enum
    {
        public event Action PingReceived;

        public SignalProcessor(TStream streamId)
        {
            SignalStream.Get(streamId).OnSignal += OnSignal;
        }

        private void OnSignal(Signal signal) => PingReceived?.Invoke();
    }
}
