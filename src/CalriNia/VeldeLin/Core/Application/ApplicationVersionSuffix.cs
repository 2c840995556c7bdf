/*
 * A format step that appends a fixed, inspector-set suffix to the version string.
 */
namespace CalriNia.VeldeLin.Core.Application
{
    using UnityEngine;

    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Application Configuration/ApplicationVersionSuffix", fileName = "ApplicationVersionSuffix", order = 0)]
    public class ApplicationVersionSuffix : ApplicationVersionFormat
    {
        [SerializeField] private string suffix;

        public override void ApplyFormat(ref string version)
        {
            // Example: version "1.2" with suffix "-beta" becomes "1.2-beta"; a null suffix appends
            // nothing.
            version = version + suffix;
        }
    }
}
