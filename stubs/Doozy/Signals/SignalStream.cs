// Stand-in for Doozy UI Manager's Doozy.Runtime.Signals.SignalStream: a named channel (category/name) that hands every signal to all its listeners and receivers.
using System;
using System.Collections.Generic;

namespace Doozy.Runtime.Signals
{
    public class SignalStream
    {
        readonly List<ISignalReceiver> receivers = new List<ISignalReceiver>();
        readonly object gate = new object();

        internal SignalStream(string category, string name)
        {
            this.category = category;
            this.name = name;
            key = Guid.NewGuid();
        }

        public string category { get; }
        public string name { get; }
        public Guid key { get; }
        public string info { get; set; }

        /// <summary>Listeners called for every signal, before the connected receivers.</summary>
        public event Action<Signal> OnSignal;

        /// <summary>The last signal sent through the stream.</summary>
        public Signal signal { get; private set; }

        public int receiversCount
        {
            get
            {
                lock (gate) return receivers.Count;
            }
        }

        public IReadOnlyList<ISignalReceiver> Receivers
        {
            get
            {
                lock (gate) return receivers.ToArray();
            }
        }

        // Stream handles of the project's stream database, named Category_Name as Doozy's generator names them
        // (the generated members cannot be added to this class from the project's assembly).
        public static SignalStream UI_ClientMapCursor => SignalsService.GetStream("UI", "ClientMapCursor");
        public static SignalStream Styles_AbsorberZoomButtons => SignalsService.GetStream("Styles", "AbsorberZoomButtons");
        public static SignalStream Favorite_OnFavoritesPanelRequested => SignalsService.GetStream("Favorite", "OnFavoritesPanelRequested");

        public static SignalStream Get(string streamCategory, string streamName) => SignalsService.GetStream(streamCategory, streamName);

        public static SignalStream Get(Enum streamId) => SignalsService.GetStream(streamId);

        public SignalStream ConnectReceiver(ISignalReceiver receiver)
        {
            if (receiver == null) return this;
            lock (gate)
            {
                if (!receivers.Contains(receiver)) receivers.Add(receiver);
            }
            return this;
        }

        public SignalStream DisconnectReceiver(ISignalReceiver receiver)
        {
            lock (gate) receivers.Remove(receiver);
            return this;
        }

        public void DisconnectAllReceivers()
        {
            lock (gate) receivers.Clear();
        }

        public bool SendSignal(string message = "") => Deliver(new Signal(this, message));

        public bool SendSignal<T>(T signalValue, string message = "") => Deliver(new Signal(this, signalValue, typeof(T), message));

        public bool SendSignal(Signal signalToSend) => Deliver(signalToSend);

        /// <summary>Hands the signal to every listener and receiver; true when at least one got it.</summary>
        bool Deliver(Signal s)
        {
            signal = s;
            ISignalReceiver[] targets;
            lock (gate) targets = receivers.ToArray();
            var listeners = OnSignal;
            listeners?.Invoke(s);
            foreach (var receiver in targets) receiver.OnSignal(s);
            return listeners != null || targets.Length > 0;
        }

        public override string ToString() => category + "/" + name;
    }
}
