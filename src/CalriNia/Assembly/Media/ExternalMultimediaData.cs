using System;
using UnityEngine;

/// <summary>
/// Helper to pass from Editor to ExternalMultimediaLibrain
/// </summary>
namespace CalriNia.Assembly.Media
{
    [Serializable]
    public class ExternalMultimediaData
    {
        public string MediaFullPath;
        /// <summary>
        /// Becomes the spawn parent, and its position and yaw place the item.
        /// </summary>
        public Transform SpawnTransform;
    }
}
