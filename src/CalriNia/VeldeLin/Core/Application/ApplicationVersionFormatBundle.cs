/*
 * Runs an ordered list of version-format assets over one version string. Each step receives the
 * previous step's output through the ref parameter.
 */
namespace CalriNia.VeldeLin.Core.Application
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    [CreateAssetMenu(menuName = "CalriNia/CalnoDex/Application Configuration/ApplicationVersionFormatBundle", fileName = "ApplicationVersionFormatBundle", order = 0)]
    public class ApplicationVersionFormatBundle : ScriptableObject
    {
        [SerializeField] private ApplicationVersionFormat[] _formats;

        public IReadOnlyCollection<ApplicationVersionFormat> Formats => _formats;

        public void ApplyFormats(ref string version)
        {
            // The Where filter relies on Unity's object-to-bool conversion, so unassigned or
            // destroyed slots are skipped rather than called; the remaining formats run in array
            // order.
            foreach (var format in _formats.Where(f => f))
            {
                format.ApplyFormat(ref version);
            }
        }
    }
}
