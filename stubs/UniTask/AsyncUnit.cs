// Stand-in for UniTask's Cysharp.Threading.Tasks.AsyncUnit: the empty result value.
using System;

namespace Cysharp.Threading.Tasks
{
    public readonly struct AsyncUnit : IEquatable<AsyncUnit>
    {
        public static readonly AsyncUnit Default = new AsyncUnit();

        public bool Equals(AsyncUnit other) => true;
        public override bool Equals(object obj) => obj is AsyncUnit;
        public override int GetHashCode() => 0;
        public override string ToString() => "()";
    }
}
