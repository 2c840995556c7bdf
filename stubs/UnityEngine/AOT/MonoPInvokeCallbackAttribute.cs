// Stand-in for Unity's AOT.MonoPInvokeCallbackAttribute (core module): marks a static method called back from native code, metadata only.
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type) { }
    }
}
