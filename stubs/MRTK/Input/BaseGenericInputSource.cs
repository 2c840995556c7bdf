// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.BaseGenericInputSource: a plain input source with an id from the input system.
using System.Collections;

namespace Microsoft.MixedReality.Toolkit.Input
{
    public class BaseGenericInputSource : IMixedRealityInputSource
    {
        private static uint nextSourceId = 1;

        public BaseGenericInputSource(string name, IMixedRealityPointer[] pointers = null, InputSourceType sourceType = InputSourceType.Other)
        {
            SourceId = CoreServices.InputSystem != null ? CoreServices.InputSystem.GenerateNewSourceId() : nextSourceId++;
            SourceName = name;
            // Without pointers the source gets an empty array here; MRTK gives it the gaze pointer
            // when the input system has one.
            Pointers = pointers ?? System.Array.Empty<IMixedRealityPointer>();
            SourceType = sourceType;
        }

        public uint SourceId { get; }

        public string SourceName { get; }

        public virtual IMixedRealityPointer[] Pointers { get; }

        public InputSourceType SourceType { get; set; }

        public new bool Equals(object x, object y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is IMixedRealityInputSource a && y is IMixedRealityInputSource b) return a.SourceId == b.SourceId && a.SourceName == b.SourceName;
            return false;
        }

        public int GetHashCode(object obj) => obj is IMixedRealityInputSource s ? (int)s.SourceId : 0;

        public override bool Equals(object obj) => Equals(this, obj);

        public override int GetHashCode() => (int)SourceId;

        internal static uint NextId() => nextSourceId++;
    }
}
