// Stand-in for Doozy UI Manager's Doozy.Runtime.Signals.ISignalReceiver: something a stream delivers signals to.
namespace Doozy.Runtime.Signals
{
    public interface ISignalReceiver
    {
        SignalStream stream { get; }
        void OnSignal(Signal signal);
    }
}
