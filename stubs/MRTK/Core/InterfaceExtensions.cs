// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.InterfaceExtensions: finds the MonoBehaviour behind an interface.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public static class InterfaceExtensions
    {
        public static bool TryGetMonoBehaviour<T>(this T input, out MonoBehaviour result) where T : class
        {
            result = input as MonoBehaviour;
            return result != null;
        }
    }
}
