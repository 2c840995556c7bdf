using Unity.Netcode;

namespace _Absorber.Core.Network
{
    /// <summary>
    /// Writes and reads an <see cref="INetworkSerializable"/> value straight into and out of a raw
    /// Netcode buffer, as used by the unnamed-message transporters.
    /// </summary>
    public static class NetSerializer<T> where T : INetworkSerializable, new()
    {
        public static void Write(FastBufferWriter writer, ref T value) => writer.WriteValueSafe(value);

        public static void Read(FastBufferReader reader, ref T value) => reader.ReadValueSafe(out value);
    }
}
