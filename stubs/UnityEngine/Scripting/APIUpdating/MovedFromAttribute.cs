// Stand-in for Unity's UnityEngine.Scripting.APIUpdating.MovedFromAttribute (core module): where a type used to live, metadata only.
using System;

namespace UnityEngine.Scripting.APIUpdating
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Delegate)]
    public class MovedFromAttribute : Attribute
    {
        public MovedFromAttribute(bool autoUpdateAPI, string sourceNamespace = null, string sourceAssembly = null, string sourceClassName = null)
        {
            AutoUpdateAPI = autoUpdateAPI;
            SourceNamespace = sourceNamespace;
            SourceAssembly = sourceAssembly;
            SourceClassName = sourceClassName;
        }

        public MovedFromAttribute(string sourceNamespace) : this(false, sourceNamespace) { }

        public bool AutoUpdateAPI { get; }
        public string SourceNamespace { get; }
        public string SourceAssembly { get; }
        public string SourceClassName { get; }
    }
}
