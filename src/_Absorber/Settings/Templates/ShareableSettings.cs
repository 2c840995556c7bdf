/*
 * Holds the shared server addresses as plain strings and converts them explicitly to and from the
 * fixed-size network struct. The host casts its settings to the struct to send them, and each
 * client casts the received struct back into a new ShareableSettings.
 */
using System;
using _Absorber.Settings.Network;

namespace _Absorber.Settings.Templates
{
    /// <summary>
    /// Server addresses that the host shares with every client over the network.
    /// </summary>
    [Serializable]
    public class ShareableSettings
    {
        public string FileServerPath;
        public string GeoServerPath;
        public string VideoServerPath;
        public string CatalogUrl;
        public string ServicesUrl;

        public static explicit operator ShareablePropertiesNetworkSerialized(ShareableSettings settings)
        {
            // A null settings object becomes the default struct, whose fields read back as empty
            // strings on the receiving side.
            if (settings == null)
                return default;

            // Null addresses are sent as empty strings, so a round trip turns null into an empty
            // string and never back into null.
            return new ShareablePropertiesNetworkSerialized
            {
                FileServerPath = settings.FileServerPath ?? string.Empty,
                GeoServerPath = settings.GeoServerPath ?? string.Empty,
                VideoServerPath = settings.VideoServerPath ?? string.Empty,
                CatalogUrl = settings.CatalogUrl ?? string.Empty,
                ServicesUrl = settings.ServicesUrl ?? string.Empty
            };
        }

        /// <summary>
        /// Always builds a new object. A receiver cannot tell an address that was never set from
        /// one that was empty.
        /// </summary>
        public static explicit operator ShareableSettings(ShareablePropertiesNetworkSerialized settings)
        {
            return new ShareableSettings
            {
                FileServerPath = settings.FileServerPath.ToString(),
                GeoServerPath = settings.GeoServerPath.ToString(),
                VideoServerPath = settings.VideoServerPath.ToString(),
                CatalogUrl = settings.CatalogUrl.ToString(),
                ServicesUrl = settings.ServicesUrl.ToString()
            };
        }
    }
}
