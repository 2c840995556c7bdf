// Stand-in for Zenject's Zenject.SignalBus: delivers fired signals to every subscriber of their (declared) type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    /// <summary>
    /// Unlike Zenject's SignalBus, this one is not ILateDisposable, so its subscriptions are not
    /// dropped when its container is disposed.
    /// </summary>
    public class SignalBus
    {
        readonly Dictionary<(Type, object), SignalDeclaration> declarations = new Dictionary<(Type, object), SignalDeclaration>();
        readonly Dictionary<(Type, object), List<(object Key, Action<object> Callback)>> subscriptions
            = new Dictionary<(Type, object), List<(object, Action<object>)>>();
        readonly object gate = new object();
        readonly SignalBus parentBus;

        public SignalBus([InjectOptional] List<SignalDeclaration> signalDeclarations, [Inject(Source = InjectSources.AnyParent, Optional = true)] SignalBus parentBus)
        {
            this.parentBus = parentBus;
            if (signalDeclarations == null) return;
            foreach (var d in signalDeclarations) declarations[(d.SignalType, d.Identifier)] = d;
        }

        public SignalBus ParentBus => parentBus;

        public int NumSubscribers
        {
            get
            {
                lock (gate) return subscriptions.Values.Sum(l => l.Count);
            }
        }

        public void DeclareSignal<TSignal>(object identifier = null) => DeclareSignal(typeof(TSignal), identifier);

        public void DeclareSignal(Type signalType, object identifier = null)
        {
            lock (gate) declarations[(signalType, identifier)] = new SignalDeclaration(signalType, identifier);
        }

        public bool IsSignalDeclared<TSignal>(object identifier = null) => FindOwner(typeof(TSignal), identifier) != null;

        public void Fire<TSignal>() => FireCore(typeof(TSignal), null, Activator.CreateInstance<TSignal>(), true);

        public void Fire<TSignal>(TSignal signal) => FireCore(typeof(TSignal), null, signal, true);

        public void FireId<TSignal>(object identifier, TSignal signal) => FireCore(typeof(TSignal), identifier, signal, true);

        public void Fire(object signal) => FireCore(signal.GetType(), null, signal, true);

        public void TryFire<TSignal>() => FireCore(typeof(TSignal), null, Activator.CreateInstance<TSignal>(), false);

        public void TryFire<TSignal>(TSignal signal) => FireCore(typeof(TSignal), null, signal, false);

        public void TryFire(object signal) => FireCore(signal.GetType(), null, signal, false);

        public void Subscribe<TSignal>(Action<TSignal> callback) => SubscribeCore(typeof(TSignal), null, callback, s => callback((TSignal)s));

        public void Subscribe<TSignal>(Action callback) => SubscribeCore(typeof(TSignal), null, callback, s => callback());

        public void SubscribeId<TSignal>(object identifier, Action<TSignal> callback)
            => SubscribeCore(typeof(TSignal), identifier, callback, s => callback((TSignal)s));

        public void Subscribe(Type signalType, Action<object> callback) => SubscribeCore(signalType, null, callback, callback);

        public void Unsubscribe<TSignal>(Action<TSignal> callback) => UnsubscribeCore(typeof(TSignal), null, callback, true);

        public void Unsubscribe<TSignal>(Action callback) => UnsubscribeCore(typeof(TSignal), null, callback, true);

        public void UnsubscribeId<TSignal>(object identifier, Action<TSignal> callback) => UnsubscribeCore(typeof(TSignal), identifier, callback, true);

        public void Unsubscribe(Type signalType, Action<object> callback) => UnsubscribeCore(signalType, null, callback, true);

        public void TryUnsubscribe<TSignal>(Action<TSignal> callback) => UnsubscribeCore(typeof(TSignal), null, callback, false);

        public void TryUnsubscribe<TSignal>(Action callback) => UnsubscribeCore(typeof(TSignal), null, callback, false);

        SignalBus FindOwner(Type signalType, object identifier)
        {
            for (var bus = this; bus != null; bus = bus.parentBus)
            {
                lock (bus.gate)
                {
                    if (bus.declarations.ContainsKey((signalType, identifier))) return bus;
                }
            }
            return null;
        }

        SignalBus RequireOwner(Type signalType, object identifier)
        {
            var owner = FindOwner(signalType, identifier);
            if (owner == null)
            {
                throw new ZenjectException("Signal '" + signalType.Name + "' has not been declared (use Container.DeclareSignal).");
            }
            return owner;
        }

        void FireCore(Type signalType, object identifier, object signal, bool requireDeclaration)
        {
            var owner = requireDeclaration ? RequireOwner(signalType, identifier) : FindOwner(signalType, identifier);
            if (owner == null) return;
            List<(object Key, Action<object> Callback)> targets;
            lock (owner.gate)
            {
                // With no subscribers the signal is dropped silently; Zenject can instead warn or
                // throw, per the declaration's missing-handler setting.
                if (!owner.subscriptions.TryGetValue((signalType, identifier), out var list)) return;
                targets = list.ToList();
            }
            // Callbacks run at once on the firing thread; Zenject queues signals declared to run
            // asynchronously and delivers them on a later tick.
            foreach (var target in targets) target.Callback(signal);
        }

        void SubscribeCore(Type signalType, object identifier, object key, Action<object> callback)
        {
            var owner = RequireOwner(signalType, identifier);
            lock (owner.gate)
            {
                if (!owner.subscriptions.TryGetValue((signalType, identifier), out var list))
                {
                    owner.subscriptions[(signalType, identifier)] = list = new List<(object, Action<object>)>();
                }
                if (list.Any(s => Equals(s.Key, key)))
                {
                    throw new ZenjectException("Already subscribed to signal '" + signalType.Name + "' with this callback.");
                }
                list.Add((key, callback));
            }
        }

        void UnsubscribeCore(Type signalType, object identifier, object key, bool throwIfMissing)
        {
            var owner = throwIfMissing ? RequireOwner(signalType, identifier) : FindOwner(signalType, identifier);
            if (owner == null) return;
            lock (owner.gate)
            {
                var removed = owner.subscriptions.TryGetValue((signalType, identifier), out var list)
                              && list.RemoveAll(s => Equals(s.Key, key)) > 0;
                if (!removed && throwIfMissing)
                {
                    throw new ZenjectException("Called unsubscribe for signal '" + signalType.Name + "' but could not find the subscription.");
                }
            }
        }
    }
}
