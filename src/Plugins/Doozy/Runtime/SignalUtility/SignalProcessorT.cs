using System;
using Doozy.Runtime.Signals;

namespace Plugins.Doozy.Runtime.SignalUtility
{
    /// <summary>
    /// Listens to the Doozy signal stream named by a StreamId member and raises DataReceived with
    /// the value of every signal sent on it that carries a TData; other signals are ignored.
    /// </summary>
    public class SignalProcessor<TStream, TData> where TStream : Enum
    {
        public event Action<TData> DataReceived;

        public SignalProcessor(TStream streamId)
        {
            SignalStream.Get(streamId).OnSignal += OnSignal;
        }

        private void OnSignal(Signal signal)
        {
            if (signal.TryGetValue(out TData data)) DataReceived?.Invoke(data);
        }
    }
}
