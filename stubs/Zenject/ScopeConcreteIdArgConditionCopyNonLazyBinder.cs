// Stand-in for Zenject's binder chain tail (scope, arguments, conditions, NonLazy): every fluent step after From... lands here.
using System;
using System.Linq;

namespace Zenject
{
    public partial class ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        public ScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer container, BindInfo bindInfo)
        {
            Container = container;
            BindInfo = bindInfo;
        }

        protected DiContainer Container { get; }

        public BindInfo BindInfo { get; }

        /// <summary>One object, shared by every resolve in the container.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsSingle()
        {
            BindInfo.Scope = ScopeTypes.Singleton;
            return this;
        }

        /// <summary>One object per binding, made on first resolve.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsCached()
        {
            BindInfo.IsCached = true;
            return this;
        }

        /// <summary>A new object for every resolve.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsTransient()
        {
            BindInfo.Scope = ScopeTypes.Transient;
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithConcreteId(object id) => this;

        /// <summary>Values used first (by type) for the constructor parameters and [Inject] members.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithArguments(params object[] args)
        {
            BindInfo.Arguments.AddRange(args);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder WhenInjectedInto<T>() => WhenInjectedInto(typeof(T));

        public ScopeConcreteIdArgConditionCopyNonLazyBinder WhenInjectedInto(params Type[] targets)
        {
            BindInfo.Condition = ctx => ctx.ObjectType != null && targets.Any(t => t.IsAssignableFrom(ctx.ObjectType));
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder When(Func<InjectContext, bool> condition)
        {
            BindInfo.Condition = condition;
            return this;
        }

        /// <summary>Made when the container's roots are resolved, without anybody asking.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder NonLazy()
        {
            BindInfo.NonLazy = true;
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder Lazy()
        {
            BindInfo.NonLazy = false;
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder IfNotBound() => this;

        public ScopeConcreteIdArgConditionCopyNonLazyBinder CopyIntoAllSubContainers() => this;

        public ScopeConcreteIdArgConditionCopyNonLazyBinder MoveIntoAllSubContainers() => this;

        /// <summary>Name of the game object made for a component binding.</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder WithGameObjectName(string gameObjectName)
        {
            BindInfo.GameObjectName = gameObjectName;
            return this;
        }

        /// <summary>The made game object goes under a root game object of this name (made if missing).</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder UnderTransformGroup(string group)
        {
            BindInfo.TransformGroup = group;
            return this;
        }
    }
}
