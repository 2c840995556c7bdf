// Stand-in for Unity's UnityEngine.UIElements.RegisterUxmlCacheAttribute (UI Toolkit): marks the generated method that registers UXML attribute names.
using System;

namespace UnityEngine.UIElements
{
    [AttributeUsage(AttributeTargets.Method)]
    public class RegisterUxmlCacheAttribute : Attribute
    {
    }
}
