/*
 * Shows the application version and a localized license note in the About window. SetVersion cuts
 * the version string down to its leading numeric parts. SetLicenseInfo picks the demo or full
 * localized string and attaches it to the license text object through the base element's
 * localization helper.
 */
using System;
using CalriNia.ARES.Systems.AboutMenu;
using CalriNia.ARES.Systems.LicenseManagement;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Application;
using Microsoft.MixedReality.Toolkit.Utilities;
using TMPro;
using UnityEngine.Localization;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.AboutMenu
{
    public class AboutWindow : CalriNiaGUIElement
    {
        /// <summary>
        /// FormerlySerializedAs lets Unity load values saved under the field names VersionInfo and
        /// LicenseInfo.
        /// </summary>
        [SerializeField, FormerlySerializedAs("VersionInfo")] private TextMeshProUGUI _versionInfo = default;
        [SerializeField, FormerlySerializedAs("LicenseInfo")] private TextMeshProUGUI _licenseInfo = default;

        [SerializeField] private LocalizedString _fullVersionString = default;
        [SerializeField] private LocalizedString _demoVersionString = default;

        public void SetVersion(string version)
        {
            //removing hash from version, because its not necessary for end user
            string[] versionIDs = version.Split(".");

            // For example, "1.4.2.abc" has a third part that is not "0", so it shows "1.4.2".
            // "1.4.0.abc" shows "1.4". A string with no dot is shown unchanged.
            if (versionIDs.Length > 2 && !versionIDs[2].Equals("0"))
            {
                _versionInfo.text = versionIDs.Length > 1 ? versionIDs[0] + "." + versionIDs[1] + "." + versionIDs[2] : version;
            }
            else
            {
                _versionInfo.text = versionIDs.Length > 1 ? versionIDs[0] + "." + versionIDs[1] : version;
            }
        }

        public void SetLicenseInfo(bool isDemo)
        {
            var locaString = isDemo ? _demoVersionString : _fullVersionString;
            // The localized entry is attached to the label's GameObject rather than written into
            // its text directly.
            AddLocaIDToLocalizedContent(_licenseInfo.gameObject, locaString);
        }
    }
}
