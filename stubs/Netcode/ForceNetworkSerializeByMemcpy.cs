// Stand-in for Unity.Netcode.ForceNetworkSerializeByMemcpy<T> (Netcode for GameObjects): wraps an unmanaged value so it is sent as raw bytes.
using System;

namespace Unity.Netcode
{
    public struct ForceNetworkSerializeByMemcpy<T> : INetworkSerializeByMemcpy, IEquatable<ForceNetworkSerializeByMemcpy<T>> where T : unmanaged, IEquatable<T>
    {
        public T Value;

        public ForceNetworkSerializeByMemcpy(T value)
        {
            Value = value;
        }

        public static implicit operator T(ForceNetworkSerializeByMemcpy<T> container) => container.Value;

        public static implicit operator ForceNetworkSerializeByMemcpy<T>(T underlyingValue) => new ForceNetworkSerializeByMemcpy<T> { Value = underlyingValue };

        public bool Equals(ForceNetworkSerializeByMemcpy<T> other) => Value.Equals(other.Value);

        public override bool Equals(object obj) => obj is ForceNetworkSerializeByMemcpy<T> other && Equals(other);

        public override int GetHashCode() => Value.GetHashCode();
    }
}
