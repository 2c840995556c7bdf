// Stand-in for Unity's UnityEngine.Caching (asset bundle cache module): a download cache folder under Application.temporaryCachePath.
using System.IO;

namespace UnityEngine
{
    public sealed class Caching
    {
        static string CachePath => Path.Combine(Application.temporaryCachePath, "UnityCache");

        public static bool ready => true;
        public static bool compressionEnabled { get; set; } = true;
        public static long spaceOccupied => Directory.Exists(CachePath) ? Size(new DirectoryInfo(CachePath)) : 0;
        public static int cacheCount => 1;

        static long Size(DirectoryInfo d)
        {
            long n = 0;
            foreach (var f in d.GetFiles("*", SearchOption.AllDirectories)) n += f.Length;
            return n;
        }

        public static bool ClearCache()
        {
            if (Directory.Exists(CachePath)) Directory.Delete(CachePath, true);
            return true;
        }

        /// <summary>
        /// The expiration is ignored and everything is deleted, unlike Unity, which keeps bundles
        /// used within that many seconds.
        /// </summary>
        public static bool ClearCache(int expiration) => ClearCache();
    }
}
