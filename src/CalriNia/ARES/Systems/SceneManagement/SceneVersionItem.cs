/*
 * Leaf holding the scene's version string, stored under SceneItemId.VersionNumber, so a newer one
 * replaces it.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneVersionItem : StringItem
    {
        [NonSerialized]
        public const SceneItemId ItemType = SceneItemId.VersionNumber;

        protected override ValueType Type => SceneItemId.VersionNumber;

        public SceneVersionItem(string version) : base(version)
        {
        }
    }
}
