using Unity.Collections;
using Unity.Netcode;

namespace _Absorber.Core.Services.Weather.Data
{
    /// <summary>
    /// The server's last weather reading, as it is synchronised to the clients (fixed-size, so it
    /// can sit in a NetworkVariable).
    /// </summary>
    public struct WeatherDataNetworked : INetworkSerializable
    {
        public float Temperature;
        public TemperatureUnit Unit;
        public int WeatherConditionId;
        public FixedString64Bytes CityName;
        public FixedString64Bytes WeatherCondition;

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            serializer.SerializeValue(ref Temperature);
            serializer.SerializeValue(ref Unit);
            serializer.SerializeValue(ref WeatherConditionId);
            serializer.SerializeValue(ref CityName);
            serializer.SerializeValue(ref WeatherCondition);
        }
    }
}
