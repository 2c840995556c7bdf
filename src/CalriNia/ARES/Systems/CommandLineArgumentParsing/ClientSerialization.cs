/*
 * Thin instance wrapper over Newtonsoft.Json's SerializeObject and DeserializeObject with default
 * settings.
 */
using Newtonsoft.Json;

namespace CalriNia.ARES.Systems.CommandLineArgumentParsing
{
    // Helper class to constraint usages of serialization methods.
    public class ClientSerialization
    {
        public string Serialize<T>(T data)
        {
            return JsonConvert.SerializeObject(data);
        }

        public T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
