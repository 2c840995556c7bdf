using System;
using System.IO;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    /// <summary>
    /// One location as VisionLib addresses it (a scheme URI such as "local-storage-dir:") and as
    /// the app shows it (a full file-system path). A bundle for a sub-path appends the sub-path to
    /// both.
    /// </summary>
    [Serializable]
    public class VisionLibPathBundle
    {
        public string VisionLibUri = string.Empty;

        public string DisplayPath = string.Empty;

        public VisionLibPathBundle()
        {
        }

        public VisionLibPathBundle(VisionLibPathBundle bundle, string subPath)
        {
            VisionLibUri = Path.Combine(bundle?.VisionLibUri ?? string.Empty, subPath);
            DisplayPath = Path.Combine(bundle?.DisplayPath ?? string.Empty, subPath);
        }
    }
}
