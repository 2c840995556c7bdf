// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.ComponentExtensions: get a component on a component's object, adding it when missing.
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
