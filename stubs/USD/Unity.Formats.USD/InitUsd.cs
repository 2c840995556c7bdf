// Stand-in for Unity USD's Unity.Formats.USD.InitUsd (USD importer package): initialises the native USD runtime, which is missing here, so it reports false.
using UnityEngine;

namespace Unity.Formats.USD
{
    public static class InitUsd
    {
        private static bool _warned;

        public static bool Initialize()
        {
            if (!_warned)
            {
                _warned = true;
                Debug.LogWarning(pxr.UsdRuntime.Missing);
            }
            return false;
        }
    }
}
