// Stand-in for Zenject's Zenject.BindInfo: one binding as the fluent Bind() statement describes it.
using System;
using System.Collections.Generic;

namespace Zenject
{
    public class BindInfo
    {
        public readonly List<Type> ContractTypes = new List<Type>();
        public readonly List<object> Arguments = new List<object>();

        public object Identifier;
        public Type ConcreteType;
        public ScopeTypes Scope = ScopeTypes.Unset;
        public bool NonLazy;
        public bool IsCached;
        public Func<InjectContext, bool> Condition;

        /// <summary>Makes the object; args are the extra arguments (binding WithArguments plus factory parameters).</summary>
        public Func<DiContainer, InjectContext, List<object>, object> Creator;

        /// <summary>True when the object comes from outside (FromInstance): it is injected once, on first use at the latest.</summary>
        public bool IsInstance;
        public object Instance;

        // GameObject placement for component bindings.
        public object ParentTransform;
        public string TransformGroup;
        public string GameObjectName;

        internal bool HasCachedValue;
        internal object CachedValue;
        internal readonly object Gate = new object();

        public Type EffectiveConcreteType => ConcreteType ?? (ContractTypes.Count > 0 ? ContractTypes[0] : null);
    }
}
