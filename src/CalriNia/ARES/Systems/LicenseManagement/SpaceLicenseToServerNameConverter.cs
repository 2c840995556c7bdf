/*
 * Maps a bound SpaceLicense to its ServerName and returns "-" when the value is not a license or
 * its ServerName is null; an empty name passes through unchanged. ConvertBack logs an error and
 * returns null.
 */
using CalriNia.Space.Licensing.Reprise;
using Peppermint.DataBinding;
using System;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    public class SpaceLicenseToServerNameConverter : IValueConverter
    {
        private const string EMPTY_SERVER_NAME_STRING = "-";

        public object Convert(object value, Type targetType)
        {
            return (value as SpaceLicense)?.ServerName ?? EMPTY_SERVER_NAME_STRING;
        }

        public object ConvertBack(object value, Type targetType)
        {
            UnityEngine.Debug.LogError("ConvertBack is not needed and not implemented for this converter, but was still used!");
            return default;
        }
    }
}
