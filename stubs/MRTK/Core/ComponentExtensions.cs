// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.ComponentExtensions (MRTK core): EnsureComponent on the component's GameObject.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit
{
    public static class ComponentExtensions
    {
        public static T EnsureComponent<T>(this Component component) where T : Component
        {
            return component.gameObject.EnsureComponent<T>();
        }
    }
}
