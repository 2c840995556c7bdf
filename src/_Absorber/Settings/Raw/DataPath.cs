using System;
using UnityEngine;

namespace _Absorber.Settings.Raw
{
    /// <summary>
    /// Where the app keeps and finds its data: the local cache folder and the servers it reads
    /// from. The server paths default to loopback and are replaced by the application settings and
    /// the command line at start; each *Uri is the path as an absolute URI, or null when the path
    /// is not one.
    /// </summary>
    public static class DataPath
    {
        /// <summary>
        /// The app's own writable folder (settings, saved places, data store, lock file).
        /// </summary>
        public static string CachedDataPath => Application.persistentDataPath;

        /// <summary>
        /// Folder that screenshots are written to; set from the platform at start.
        /// </summary>
        public static string PhotoPath { get; set; } = Application.persistentDataPath;

        public static string FileServerPath { get; set; } = "http://127.0.0.1:6062";
        public static Uri FileServerPathUri => ToUri(FileServerPath);

        public static string GeoServerPath { get; set; } = "http://127.0.0.1:8080";
        public static Uri GeoServerPathUri => ToUri(GeoServerPath);

        public static string VideoServerPath { get; set; } = "http://127.0.0.1:9997";
        public static Uri VideoServerPathUri => ToUri(VideoServerPath);

        public static string CatalogPath { get; set; } = "http://127.0.0.1:6062/Catalog";
        public static Uri CatalogPathUri => ToUri(CatalogPath);

        /// <summary>
        /// The service definitions file; a relative path is resolved against the file server.
        /// </summary>
        public static string ServicesPath { get; set; } = "http://127.0.0.1:6062/Services.json";

        private static Uri ToUri(string path)
        {
            return !string.IsNullOrEmpty(path) && Uri.TryCreate(path, UriKind.Absolute, out var uri) ? uri : null;
        }
    }
}
