/*
 * Holds one value and reports each assignment through the OnValueChanged callback. Dispose clears
 * the callback and resets the value to default, so later assignments notify no one.
 */
using System;

namespace _Absorber.Core.Utility
{
    public class CachedValue<T> : IDisposable where T : IEquatable<T>
    {
        private T _lastKnownValue;

        public CachedValue() { }

        public CachedValue(T value)
        {
            _lastKnownValue = value;
        }
        
        public T LastKnownValue
        {
            get => _lastKnownValue;
            set
            {
                _lastKnownValue = value;
                OnValueChanged?.Invoke(_lastKnownValue);
            }
        }

        public Action<T> OnValueChanged { get; set; }

        public void Dispose()
        {
            OnValueChanged = null;
            _lastKnownValue = default;
        }
    }
}
