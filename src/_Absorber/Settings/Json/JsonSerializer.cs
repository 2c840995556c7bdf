using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace _Absorber.Settings.Json
{
    /// <summary>
    /// Saves and loads plain data objects as indented JSON files.
    /// </summary>
    public static class JsonSerializer
    {
        /// <summary>
        /// Writes the object to the file, creating its folder and replacing an older file.
        /// </summary>
        public static void SaveToJson<T>(string path, T data)
        {
            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);

            File.WriteAllText(path, JsonConvert.SerializeObject(data, Formatting.Indented), Encoding.UTF8);
        }

        /// <summary>
        /// The object read from the file; default when the file does not exist or is empty.
        /// Unreadable JSON throws.
        /// </summary>
        public static T LoadFromJson<T>(string path)
        {
            if (!File.Exists(path))
                return default;

            string json = File.ReadAllText(path, Encoding.UTF8);
            return string.IsNullOrWhiteSpace(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
