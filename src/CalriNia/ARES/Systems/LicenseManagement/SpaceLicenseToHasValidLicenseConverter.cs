/*
 * Turns a bound value into a bool that is true only for a non-null SpaceLicense whose IsValid is
 * true; null or any other object gives false. It is one-way: ConvertBack logs an error and returns
 * null.
 */
using CalriNia.Space.Licensing.Reprise;
using Peppermint.DataBinding;
using System;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    public class SpaceLicenseToHasValidLicenseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType)
        {
            SpaceLicense license = value as SpaceLicense;
            bool isLicenseValid = license != default && license.IsValid;
            return isLicenseValid;
        }

        public object ConvertBack(object value, Type targetType)
        {
            UnityEngine.Debug.LogError("ConvertBack is not needed and not implemented for this converter, but was still used!");
            return default;
        }
    }
}
