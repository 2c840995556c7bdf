using System;
using CalriNia.VeldeLin.Definitions.FileIOService;

namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    /// <summary>
    /// Ties a VisionLib directory type to the app's own path for it.
    /// </summary>
    [Serializable]
    public class VisionLibPathCalriNiaPathBundleDefinition
    {
        public VisionLibDirectoryType VisionLibDirectory;

        public PathType TargetPath = new PathType();
    }
}
