// Stand-in for Unity's UnityEngine.TestTools.ExcludeFromCoverageAttribute (test framework): code-coverage hint, metadata only.
using System;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Assembly, AllowMultiple = false)]
    public class ExcludeFromCoverageAttribute : Attribute
    {
    }
}
