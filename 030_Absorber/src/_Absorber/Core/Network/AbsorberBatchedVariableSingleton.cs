using System.Collections.Generic;
using _Absorber.Core.Network.Utils;
using Unity.Netcode;

namespace _Absorber.Core.Network
{
    /// <summary>
    /// Network singleton that holds one value per registered component and sends all of them as a
    /// batch instead of one NetworkVariable per object. Components register on spawn with their
    /// first value, read and write it through the indexer, and deregister on despawn; every new
    /// value is handed to OnValueChangeEvent for its component.
    /// </summary>
    public abstract class AbsorberBatchedVariableSingleton<TSelf, TComp, TVal> : AbsorberNetworkSingleton<TSelf>
        where TSelf : SerializedNetworkBehaviour
        where TComp : NetworkBehaviour
        where TVal : unmanaged
    {
        private readonly Dictionary<TComp, TVal> _values = new();

        public int Count => _values.Count;

        public bool IsRegistered(TComp target) => target != null && _values.ContainsKey(target);

        /// <summary>
        /// The current value of a registered component; default for one that is not registered.
        /// Setting a value that differs from the held one raises OnValueChangeEvent.
        /// </summary>
        public TVal this[TComp target]
        {
            get => target != null && _values.TryGetValue(target, out var value) ? value : default;
            set
            {
                if (target == null)
                    return;

                if (_values.TryGetValue(target, out var current) && EqualityComparer<TVal>.Default.Equals(current, value))
                    return;

                bool isAdd = !_values.ContainsKey(target);
                _values[target] = value;
                OnValueChangeEvent(target, value, isAdd);
            }
        }

        /// <summary>
        /// Adds the component with its first value, which is applied at once (isAdd = true). A
        /// second registration only updates the value.
        /// </summary>
        public void Register(TComp target, TVal initialValue)
        {
            if (target == null)
                return;

            if (_values.ContainsKey(target))
            {
                this[target] = initialValue;
                return;
            }

            _values[target] = initialValue;
            OnValueChangeEvent(target, initialValue, true);
        }

        public void Deregister(TComp target)
        {
            if (target == null)
                return;
            _values.Remove(target);
        }

        public override void OnNetworkDespawn()
        {
            base.OnNetworkDespawn();
            _values.Clear();
        }

        /// <summary>
        /// Called for each new value of a registered component; isAdd marks its first value.
        /// </summary>
        protected abstract void OnValueChangeEvent(TComp target, TVal data, bool isAdd = false);
    }
}
