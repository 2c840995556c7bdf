/*
 * Base asset type for one step that rewrites a version string in place.
 */
namespace CalriNia.VeldeLin.Core.Application
{
    using UnityEngine;

    public abstract class ApplicationVersionFormat : ScriptableObject
    {
        public abstract void ApplyFormat(ref string version);
    }
}
